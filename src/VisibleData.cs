/*
 * Holds values that the WPF views bind to: font sizes, each paired with a default of the same
 * value, display brushes, CPU description texts and version strings. Only the brush properties
 * raise PropertyChanged, through OnPropertyChanged, which also logs each change. The rest are
 * plain auto-properties, so a binding reads them once and is not told of later changes. The
 * constructor assigns every brush, and some initializers query Application.Current resources, so
 * an instance must be created after the application object exists.
 */
using System.Windows;
using System.Windows.Media;

namespace IxnoVio
{
    public class VisibleData : System.ComponentModel.INotifyPropertyChanged
    {
        // Font sizes

        public int Var_FontSizeInfoIcon {get; set;} = 10;
        /// <summary>
        /// Each size has a Default twin with the same starting value. Nothing in this class links
        /// the two, so changing one leaves the other as it was.
        /// </summary>
        public int Var_FontSizeInfoIconDefault { get; set; } = 10;

        public int Var_FontSizeButtonIcon { get; set; } = 12;
        public int Var_FontSizeButtonIconDefault { get; set; } = 12;

        public int Var_FontSizeNormalText { get; set; } = 14;
        public int Var_FontSizeNormalTextDefault { get; set; } = 14;

        public int Var_FontSizeLabel { get; set; } = 16;
        public int Var_FontSizeLabelDefault { get; set; } = 16;

        public int Var_FontSizeTitle { get; set; } = 18;
        public int Var_FontSizeTitleDefault { get; set; } = 18;

        public int Var_FontSizeButtonAnimation { get; set; } = 20;
        public int Var_FontSizeButtonAnimationDefault { get; set; } = 20;

        public int Var_FontSizeBigTitle { get; set; } = 22;
        public int Var_FontSizeBigTitleDefault { get; set; } = 22;


        // Colors for FreeFloating Text/SubText

        private Brush _var_FreeFloatingText_Color;
        public Brush Var_FreeFloatingText_Color
        {
            get => _var_FreeFloatingText_Color;
            // Raises PropertyChanged on every assignment, even when the same brush is assigned
            // again; the other brush setters below follow the same pattern.
            set
            {
                _var_FreeFloatingText_Color = value;
                OnPropertyChanged(nameof(Var_FreeFloatingText_Color));
            }
        }

        private Brush _var_FreeFloatingSubText_Color;
        public Brush Var_FreeFloatingSubText_Color
        {
            get => _var_FreeFloatingSubText_Color;
            set
            {
                _var_FreeFloatingSubText_Color = value;
                OnPropertyChanged(nameof(Var_FreeFloatingSubText_Color));
            }
        }

        private Brush _var_mainwindow_boxes_transparency_normal;
        public Brush Var_mainwindow_boxes_transparency_normal
        {
            get => _var_mainwindow_boxes_transparency_normal;
            set
            {
                _var_mainwindow_boxes_transparency_normal = value;
                OnPropertyChanged(nameof(Var_mainwindow_boxes_transparency_normal));
            }
        }

        private Brush _var_mainwindow_boxes_transparency_half;
        public Brush Var_mainwindow_boxes_transparency_half
        {
            get => _var_mainwindow_boxes_transparency_half;
            set
            {
                _var_mainwindow_boxes_transparency_half = value;
                OnPropertyChanged(nameof(Var_mainwindow_boxes_transparency_half));
            }
        }

        private Brush _var_mainwindow_boxes_transparency_40;
        public Brush Var_mainwindow_boxes_transparency_40
        {
            get => _var_mainwindow_boxes_transparency_40;
            set
            {
                _var_mainwindow_boxes_transparency_40 = value;
                OnPropertyChanged(nameof(Var_mainwindow_boxes_transparency_40));
            }
        }

        private Brush _var_mainwindow_boxes_transparency_extra;
        public Brush Var_mainwindow_boxes_transparency_extra
        {
            get => _var_mainwindow_boxes_transparency_extra;
            set
            {
                _var_mainwindow_boxes_transparency_extra = value;
                OnPropertyChanged(nameof(Var_mainwindow_boxes_transparency_extra));
            }
        }

        private Brush _var_mainwindow_button_background;
        public Brush Var_mainwindow_button_background
        {
            get => _var_mainwindow_button_background;
            set
            {
                _var_mainwindow_button_background = value;
                OnPropertyChanged(nameof(Var_mainwindow_button_background));
            }
        }

        private Brush _varAppAccentColor;
        public Brush Var_app_accent_color
        {
            get => _varAppAccentColor;
            set
            {
                // Unlike the other brushes, this one notifies only when a different Brush
                // reference is assigned. A new brush with the same colour still counts as a
                // change, since the test compares references.
                if (_varAppAccentColor != value)
                {
                    _varAppAccentColor = value;
                    OnPropertyChanged(nameof(Var_app_accent_color));
                }
            }
        }




        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Notifies bound views first, then logs the property name, so every brush change,
        /// including the eight assignments in the constructor, adds a log line.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            App.LogMessage("[OnPropertyChanged] Property '" + propertyName + "' has changed.");
        }

        /// <summary>
        /// The initializer looks up a localized word for unknown at construction time and falls
        /// back to the English word when no resource is found; later resource changes are not
        /// picked up.
        /// </summary>
        public string Var_cpu_name_shown { get; set; } = (Application.Current.TryFindResource("Word_Unknown") as string) ?? "Unknown";
        public string Var_cpu_arch_shown { get; set; } = (Application.Current.TryFindResource("Word_Unknown") as string) ?? "Unknown";
        public string Var_cpu_socket_shown { get; set; } = (Application.Current.TryFindResource("Word_Unknown") as string) ?? "Unknown";

        public string CurrentAppVersionStable { get; set; } = App.CurrentAppVersionStable;
        public string CurrentAppVersionDev { get; set; } = App.CurrentAppVersionDev;

        public string Var_Version_MainAppGUI { get; set; } = "3.4.0";
        public string Var_Version_AdmiCore { get; set; } = "3.3.0";
        /// <summary>
        /// Copies App.Var_Local_LicenseFile_Version once, when the instance is created; a license
        /// update after that is not reflected here.
        /// </summary>
        public string Var_Version_LicenseFile { get; set; } = App.Var_Local_LicenseFile_Version;
        public string Var_Version_PELBEDOR_ServerMonitoring { get; set; } = "2.1.0";
        public string Var_Version_PELBEDOR_AppDeploy { get; set; } = "2.1.1";
        public string Var_Version_PELBEDOR_AppDeploy_data { get; set; } = "2.2.6";
        public string Var_Version_PELBEDOR_AD_Control { get; set; } = "1.6.0";
        public string Var_Version_AdmiFile { get; set; } = "0.1.0";
        public string Var_Version_AdmiBot { get; set; } = "0.1.0";



        /// <summary>
        /// A pack URI pointing into the application's own embedded resources rather than to a file
        /// on disk.
        /// </summary>
        public string AppIconPath { get; set; } = "pack://application:,,,/Resources/IxnoVio_logo_ico.ico";


        /// <summary>
        /// Assigns the brushes through their setters, so PropertyChanged fires for each. No handler
        /// can be attached yet, so the only effect is the log entries.
        /// </summary>
        public VisibleData()
        {

            // ColorConverter yields a boxed Color that must be wrapped in a SolidColorBrush, while
            // BrushConverter below returns a Brush directly.
            Var_FreeFloatingText_Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#212121")); // dark grey
            Var_FreeFloatingSubText_Color = new SolidColorBrush((Color)ColorConverter.ConvertFromString("#3F3F3F")); // grey

            // some transparent brushes for different backgrounds
            Var_mainwindow_boxes_transparency_normal = (Brush)new BrushConverter().ConvertFromString("#80FFFFFF"); // normal
            // Eight-digit codes follow the #AARRGGBB form, with the first byte as alpha; six-digit
            // codes such as the accent colour are fully opaque.
            Var_mainwindow_boxes_transparency_half = (Brush)new BrushConverter().ConvertFromString("#4DFFFFFF"); // half transparent
            Var_mainwindow_boxes_transparency_40 = (Brush)new BrushConverter().ConvertFromString("#4DFFFFFF"); // 40% transparent
            Var_mainwindow_boxes_transparency_extra = (Brush)new BrushConverter().ConvertFromString("#E6FFFFFF"); // extra low transparency
            Var_mainwindow_button_background = (Brush)new BrushConverter().ConvertFromString("#80FFFFFF"); // normal
            Var_app_accent_color = (Brush)new BrushConverter().ConvertFromString("#1A62A5"); // signature blue color
        }
    }
}
