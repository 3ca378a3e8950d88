namespace DriveClearProWpf
{
    // The ATLAS server's answer to a licence check.
    public class AtlasValidateResult
    {
        public bool Valid;
        public string Status;
        public string Tier;
        public int AiLevel;
        public int AiCredits;
        public string AiEndpoint;
        public int TrialDaysLeft;
        public bool MachineAllowed;
        public string ErrorMessage;
    }
}
