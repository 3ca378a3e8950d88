using System;
using System.Windows;

namespace DriveClearProWpf
{
    public class App : Application
    {
        [STAThread]
        static void Main()
        {
            AtlasAI.Initialize(AtlasApiService.ProductId);
            new App().Run(new MainWindow());
        }
    }
}
