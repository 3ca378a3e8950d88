namespace DriveClearProWpf
{
    // What ClearKnowledge.Explain says about one path.
    public class ClearVerdict
    {
        public int Level;      // 0 safe | 1 check first | 2 never delete | 3 via a Windows command
        public string Title;
        public string What;
        public string Effect;
        public string How;
        public bool Known;     // false when the knowledge base has no entry for it
    }
}
