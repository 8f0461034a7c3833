using System.Windows;

namespace QUALEDOR
{
    /// <summary>
    /// Interaction logic for LoadingGUI.xaml
    /// </summary>
    public partial class LoadingGUI : Window
    {
        public LoadingGUI()
        {
            InitializeComponent();
        }
    }
}
