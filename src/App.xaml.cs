using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace BoberMate
{
    /// <summary>
    /// Логика взаимодействия для App.xaml
    /// </summary>
    public partial class App : Application
    {

    }

}
