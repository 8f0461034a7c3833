/*
 * Holds the state a WPF main window binds to: connection labels, indicator visibility, LED image
 * paths, board selection and version text. Each value is a property whose setter stores it and
 * raises PropertyChanged under the property's own name, so bound controls refresh. The constructor
 * sets most of these to a disconnected, nothing-selected default and reads the board and version
 * from Constant. UartSettingClick routes a UI action to UartSettingClicked. Exceptions in setup or
 * in the handler are written through ExceptionHandler.WriteLog with their stack trace and the
 * time, not rethrown.
 */
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using QUALEDOR.Utility;
using System;
using System.Collections.Generic;
using System.Windows;

namespace QUALEDOR.ViewModel
{
    /// <summary>
    /// RaisePropertyChanged comes from MvvmLight's ViewModelBase, which implements
    /// INotifyPropertyChanged for the bound view.
    /// </summary>
    public class MainViewModel : ViewModelBase
    {

        #region Public Variables

        /// <summary>
        /// Backing fields are meant to change only through the matching properties below; assigning
        /// a field directly sends no notification, so the view keeps showing the old value.
        /// </summary>
        private string _selectedEvkVersion;
        private string _selectedEvk;
        private string _lblConnect;
        private string _rgbLEDPath;
        private string _whiteLEDPath;
        /// <summary>
        /// The two ellipse visibilities are driven as a pair; at start one is Visible and the other
        /// Collapsed, so a single indicator shows.
        /// </summary>
        private Visibility _ellipseDisconnect;
        private Visibility _ellipseConnect;
        private string _title;
        private string _selectedComPort;
        private string _lblstatus;
        private string _imgstatus;
        private List<string> _daughterBoardList;
        private string _boardSelected;
        private bool _stckLED16;
        private bool _stckLED12;
        private object _loadedControl;
        /// <summary>
        /// Typed as object, but the constructor stores a Visibility in it, which a binding to a
        /// Visibility target can use directly.
        /// </summary>
        private object _loaderVisibility;
        private string _version;

        public string Version
        {
            get
            {
                return _version;
            }
            set
            {
                // The setter notifies on every assignment, even when the new value equals the old
                // one; every property here follows this pattern.
                _version = value;
                // The name string must match the property name exactly, or bindings to Version are
                // not refreshed.
                RaisePropertyChanged("Version");
            }
        }
        public string SelectedEVKVersion
        {
            get
            {
                return _selectedEvkVersion;
            }
            set
            {
                _selectedEvkVersion = value;
                RaisePropertyChanged("SelectedEVKVersion");
            }
        }
        public string SelectedEVK
        {
            get
            {
                return _selectedEvk;
            }
            set
            {
                _selectedEvk = value;
                RaisePropertyChanged("SelectedEVK");
            }
        }

        public string LblConnect
        {
            get
            {
                return _lblConnect;
            }
            set
            {
                _lblConnect = value;
                RaisePropertyChanged("LblConnect");
            }
        }
        public string RGBLEDPath
        {
            get
            {
                return _rgbLEDPath;
            }
            set
            {
                _rgbLEDPath = value;
                RaisePropertyChanged("RGBLEDPath");
            }
        }
        public string WhiteLEDPath
        {
            get
            {
                return _whiteLEDPath;
            }
            set
            {
                _whiteLEDPath = value;
                RaisePropertyChanged("WhiteLEDPath");
            }

        }

        public Visibility EllipseDisconnect
        {
            get
            {
                return _ellipseDisconnect;
            }
            set
            {
                _ellipseDisconnect = value;
                RaisePropertyChanged("EllipseDisconnect");
            }
        }

        public Visibility EllipseConnect
        {
            get
            {
                return _ellipseConnect;
            }
            set
            {
                _ellipseConnect = value;
                RaisePropertyChanged("EllipseConnect");
            }

        }
        public string Title
        {
            get
            {
                return _title;
            }
            set
            {
                _title = value;
                RaisePropertyChanged("Title");
            }
        }
        public string SelectedComPort
        {
            get
            {
                return _selectedComPort;
            }
            set
            {
                _selectedComPort = value;
                RaisePropertyChanged("SelectedComPort");
            }
        }
        public string LblStatus
        {
            get
            {
                return _lblstatus;
            }
            set
            {
                _lblstatus = value;
                RaisePropertyChanged("LblStatus");
            }
        }

        public string ImgStatus
        {
            get
            {
                return _imgstatus;
            }
            set
            {
                _imgstatus = value;
                RaisePropertyChanged("ImgStatus");
            }
        }
        /// <summary>
        /// Assigning a new list raises a change, but adding to or removing from the existing
        /// List&lt;string&gt; does not, because List raises no collection events.
        /// </summary>
        public List<string> DaughterBoardList
        {
            get
            {
                return _daughterBoardList;
            }
            set
            {
                _daughterBoardList = value;
                RaisePropertyChanged("DaughterBoardList");
            }
        }
        public string BoardSelected
        {
            get
            {
                return _boardSelected;
            }
            set
            {
                _boardSelected = value;
                RaisePropertyChanged("BoardSelected");
            }
        }
        public bool StckLED16
        {
            get
            {
                return _stckLED16;
            }
            set
            {
                _stckLED16 = value;
                RaisePropertyChanged("StckLED16");
            }
        }
        public bool StckLED12
        {
            get
            {
                return _stckLED12;
            }
            set
            {
                _stckLED12 = value;
                RaisePropertyChanged("StckLED12");
            }
        }
        /// <summary>
        /// Untyped so any content object can be assigned; the getter returns the stored object as
        /// is.
        /// </summary>
        public object LoadedControl
        {
            set
            {
                _loadedControl = value;
                RaisePropertyChanged("LoadedControl");
            }
            get
            {
                return _loadedControl;
            }
        }
        public object LoaderVisibility
        {
            get
            {
                return _loaderVisibility;
            }
            set
            {
                _loaderVisibility = value;
                RaisePropertyChanged("LoaderVisibility");
            }
        }

        /// <summary>
        /// The constructor assigns this command once; its public setter lets it be replaced later.
        /// </summary>
        public RelayCommand UartSettingClick { get; set; }
        #endregion

        /// <summary>
        /// Each assignment goes through a property setter and raises PropertyChanged. If one step
        /// throws, the steps after it are skipped. For example, a failure reading
        /// Constant.BoardSelected leaves StckLED16, the command and the labels at null or false.
        /// </summary>
        public MainViewModel()
        {
            try
            {
                // Both LED images start on the same disabled image, given as a path relative to
                // the application.
                RGBLEDPath = @"Images/disabledLED.png";
                WhiteLEDPath = @"Images/disabledLED.png";
                // Starts in the disconnected state, which agrees with the "Not Connected" label
                // set below.
                EllipseDisconnect = Visibility.Visible;
                EllipseConnect = Visibility.Collapsed;
                BoardSelected = Constant.BoardSelected;
                // The two stack flags start opposite, with StckLED16 on and StckLED12 off.
                StckLED16 = true;
                StckLED12 = false;
                // A RelayCommand built without a CanExecute predicate can always execute.
                UartSettingClick = new RelayCommand(UartSettingClicked);
                LoaderVisibility = Visibility.Collapsed;
                SelectedEVK = "Not Selected";
                LblConnect = "Not Connected";
                SelectedComPort = "Not Selected";
                SelectedEVKVersion = "--";
                Version = Constant.Version;
            }
            catch (Exception e)
            {
                // Writes the stack trace and the current time. Construction then completes
                // normally with whatever values were set before the failure.
                ExceptionHandler.WriteLog(string.Format(" Method MainViewModel(): {0} @ {1}", e.StackTrace, DateTime.Now));
            }
        }

        /// <summary>
        /// Runs when UartSettingClick executes; an exception raised inside is logged with the
        /// method and class name instead of reaching the UI.
        /// </summary>
        private void UartSettingClicked()
        {
            try
            {
            }
            catch (Exception e)
            {
                ExceptionHandler.WriteLog(string.Format(" Method UartSettingClicked() In MainViewModel: {0} @ {1}", e.StackTrace, DateTime.Now));

            }
        }
    }
}
