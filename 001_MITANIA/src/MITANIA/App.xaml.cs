using System.Windows;
using DalnoTia.Utilities;
using MITANIA.Card.FrontEnd;

namespace MITANIA
{
    /// <summary>
    /// Program start: a registered copy opens Login, an unregistered one DalnoTia.RegisterOnline.
    /// Shutdown is explicit: Login, RegisterOnline and MainWindow call Shutdown themselves when the
    /// program should end, and a window closed by a button (RegisterOnline -> Login, Login ->
    /// MainWindow) leaves it running.
    /// </summary>
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            if (UtilityFunctions.CheckRegisteredOrNot())
                new Login().Show();
            else
                new DalnoTia.RegisterOnline().Show();
        }
    }
}
