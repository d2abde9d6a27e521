/*
 * At application construction, sets the current thread's UI culture to the culture returned by the
 * CLocalize instance.
 */
using System.Threading;
using System.Windows;
namespace PelteRel
{
    /// <summary>
    /// App.xaml 的交互逻辑
    /// </summary>
    public partial class App : Application
    {
        private App()
        {
            CLocalize instanceLocalize = CLocalize.getInstance();
            Thread.CurrentThread.CurrentUICulture = instanceLocalize.getCulture();
        }
    }
}
