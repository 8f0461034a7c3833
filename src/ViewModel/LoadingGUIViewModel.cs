using GalaSoft.MvvmLight;
using QUALEDOR.Utility;

namespace QUALEDOR.ViewModel
{
    /// <summary>
    /// Holds what the splash window shows.
    /// </summary>
    public class LoadingGUIViewModel : ViewModelBase
    {
        public string Version { get; } = Constant.Version;
    }
}
