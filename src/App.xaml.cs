using System.Windows;

namespace BravoNia
{
    public partial class App : Application
    {
    }
}
