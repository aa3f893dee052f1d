/*
 * Builds the main window entirely in code. InitializeComponent calls one builder per area; each
 * builder creates that area's elements, stores the ones other code needs in the internal fields
 * above and attaches their event handlers. At the end, InitializeComponent makes RootGrid the
 * window's Content. BuildTitleBar must run first, because it creates RootGrid, tabControl and the
 * two tab-bar buttons that BuildPopups uses as popup placement targets. The twelve tab builders
 * each append exactly one TabItem, so their call order is the tab order. The first-setup pages,
 * the tutorial overlay and the popups are added to RootGrid after the tab control. Small static
 * helpers handle grid placement, row and column creation and combo-box filling.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Shapes;

namespace IxnoVio
{
    /// <summary>
    /// Named elements and event wiring of the main window.
    /// </summary>
    public partial class MainWindow : Window
    {
        #region Title bar and tab bar

        /// <summary>
        /// Root of the window's element tree, and the window's Content once InitializeComponent
        /// ends. Row 0 carries the title bar. Row 1 is shared by the tab control, both first-setup
        /// pages and the tutorial overlay. All of these span the seven columns and sit in the same
        /// cell, with later children drawing above earlier ones.
        /// </summary>
        internal Grid RootGrid;
        /// <summary>
        /// The Auto-height title-bar row of RootGrid. It is the only root row kept in a field,
        /// which gives other code direct access to it without indexing RootGrid.RowDefinitions.
        /// </summary>
        internal RowDefinition Win11MicaRootGridRow;
        /// <summary>
        /// Shows the window title through the binding set in BuildTitleBar, so any later assignment
        /// to Title updates this text. Assigning Text directly would replace that binding with a
        /// local value.
        /// </summary>
        internal TextBlock Titlebar_Text;
        /// <summary>
        /// The only caption button kept in a field. The minimize and close buttons are held just by
        /// RootGrid and by their Click handlers once BuildTitleBar returns.
        /// </summary>
        internal Button BtnMaximize;
        /// <summary>
        /// Receives one TabItem per tab builder, in call order. Dashboard is index 0, Tools 1, PC
        /// info 2, Monitoring 3, AdmiFile 4, Software 5, AD Control 6, Automations 7, Beta features
        /// 8, Developer 9, Settings 10 and Help 11.
        /// </summary>
        internal TabControl tabControl;
        /// <summary>
        /// A horizontal StackPanel in RootGrid column 0, holding the logo border and the app title
        /// side by side.
        /// </summary>
        internal StackPanel Tb_dashboard_wrappannel_header_applogo;
        internal Border Tb_dashboard_border_header_applogo;
        internal Grid Tb_dashboard_grid_header_applogo;
        /// <summary>
        /// Created without a Source in this builder; it sits in the fixed 32 by 32 grid of the logo
        /// border.
        /// </summary>
        internal Image AppLogoImage;
        internal TextBlock dashboard_app_title;
        internal StackPanel stackpanel_tabbar_buttons_left;
        /// <summary>
        /// Its content is the vertical stack of bell glyph and count badge. It is also
        /// MessagePopup's PlacementTarget, so the notification popup opens relative to this button.
        /// </summary>
        internal Button ShowMessagesButton;
        internal StackPanel wrappanel_ShowMessagesButton_label;
        internal Border NotificationBellButton_CurrentNumber_border;
        /// <summary>
        /// Count text inside the badge border. It starts empty, so the badge shows no number until
        /// code sets Text.
        /// </summary>
        internal TextBlock NotificationBellButton_CurrentNumber;
        /// <summary>
        /// AdmiBotPopup's PlacementTarget. BuildPopups reads this field, which is why BuildTitleBar
        /// has to run before BuildPopups.
        /// </summary>
        internal Button ShowAdmiBotButton;
        /// <summary>
        /// Right-hand tab bar in RootGrid column 3, between the star-sized title column and the
        /// three caption-button columns.
        /// </summary>
        internal StackPanel stackpanel_tabbar_buttons_right;
        internal Button Button_Open_Tab_Help;
        internal Button Button_Open_Tab_Settings;

        #endregion

        #region Dashboard tab

        /// <summary>
        /// First TabItem added to tabControl. TabControl selects its first item when nothing else
        /// is selected, so this is the tab shown at start unless code chooses another.
        /// </summary>
        internal TabItem Tab_Dashboard;
        /// <summary>
        /// Wraps the dashboard cards. ScrollViewer disables horizontal scrolling by default, so the
        /// WrapPanel inside is measured at the visible width and wraps instead of forming one long
        /// row.
        /// </summary>
        internal ScrollViewer ScrollViewer_Tab_Dashboard;
        /// <summary>
        /// Holds the dashboard cards in the order they are added: header, dev-mode warning, usage
        /// info, CPU, RAM and disk. Each card is a Grid holding a Border.
        /// </summary>
        internal WrapPanel Tb_dashboard_wrappannel_all;
        internal Grid Tb_dashboard_wrappannel_border_header_grid;
        internal Border Tb_dashboard_wrappannel_border_header;
        internal Grid Tb_dashboard_wrappannel_header;
        internal WrapPanel Tb_dashboard_wrappannel_header_time;
        internal TextBlock dashboard_time;
        /// <summary>
        /// Created collapsed, so it takes no room in the header's time line until code makes it
        /// visible.
        /// </summary>
        internal TextBlock txtblock_time;
        /// <summary>
        /// Refresh-glyph button in the time line, placed between the time texts and the two update
        /// texts.
        /// </summary>
        internal Button Button_dashboard_appupdate_icon;
        internal TextBlock txtblock_dashboard_appupdate_label;
        internal TextBlock txtblock_dashboard_appupdate;
        internal TextBlock txtblock_username;
        internal WrapPanel Tb_dashboard_wrappannel_header_buttons_wrappannel;
        internal Button Button_app_restart;
        internal Button Button_run_app_as_admin;
        internal WrapPanel Tb_dashboard_wrappannel_header_license;
        internal TextBlock txtblock_license_status_text;
        internal Button Button_border_bottom_sendfeedback;
        internal Button Button_open_discord_server_invitation;
        /// <summary>
        /// Outer grid of the dev-mode warning. It starts both collapsed and disabled, so showing
        /// the warning needs both properties switched back.
        /// </summary>
        internal Grid Dashboard_DevModeWarningBox_grid;
        internal Border Dashboard_DevModeWarningBox;
        internal TextBlock Dashboard_DevModeWarningBox_header_infolabel_icon_row0;
        /// <summary>
        /// Outer grid of the usage-info card. Its Border child carries a SizeChanged handler, and
        /// the 5-by-3 layout grid inside it is rearranged by the two layout methods named in
        /// BuildDashboardTab.
        /// </summary>
        internal Grid Tb_dashboard_wrappannel_header_appupdate_border_all_grid;
        internal Border Tb_dashboard_wrappannel_header_appupdate_border_all;
        internal Grid Tb_dashboard_grid_usageinfo_top;
        internal StackPanel Tb_dashboard_wrappanel_usageinfo_top_label;
        internal TextBlock Tb_dashboard_wrappanel_usageinfo_top_pctype_text;
        internal WrapPanel Tb_dashboard_wrappanel_usageinfo_top_pctype;
        internal WrapPanel Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel;
        internal TextBlock Tb_dashboard_wrappanel_usageinfo_top_energymode_text;
        internal Button Button_Dashboard_energymode_PowerSaver;
        internal Button Button_Dashboard_energymode_Balanced;
        internal Button Button_Dashboard_energymode_HighPerformance;
        internal StackPanel Monitor_Brightness;
        internal TextBlock txtblock_ComboBox_brightness;
        /// <summary>
        /// Brightness picker. Item 0 is a Tag-less placeholder, and items 1 to 10 carry their
        /// percent as an int Tag.
        /// </summary>
        internal ComboBox ComboBox_brightness;
        internal StackPanel Dashboard_DarkMode_Stackpanel;
        internal TextBlock Dashboard_DarkMode_stackpanel_label;
        internal Button Button_pcsettings_change_darkmode;
        internal TextBlock Button_pcsettings_change_darkmode_text;
        internal StackPanel Tb_dashboard_wrappanel_usageinfo_top_rightside;
        internal StackPanel Tb_dashboard_wrappanel_usageinfo_top_checkbox;
        /// <summary>
        /// Dashboard copy of the usage-log switch. The automations tab builds a separate checkbox
        /// with its own Checked and Unchecked handlers.
        /// </summary>
        internal CheckBox Tb_dashboard_writeusagelogs_checkbox;
        internal TextBlock Tb_dashboard_writeusagelogs_info;
        internal TextBlock textblock_writelogs_text_info_tooltip;
        internal TextBlock txtblock_dashboard_usageinfo_intervalinfo;
        internal Grid Tb_dashboard_border_usage_cpuPanel_grid;
        internal Border Tb_dashboard_border_usage_cpuPanel;
        internal StackPanel wrappanel_usage_cpuPanel;
        internal TextBlock textBlock_usageinfo_cpu_label;
        internal TextBlock textBlock_usageinfo_cpu_info_label;
        internal TextBlock textBlock_usageinfo_cpu_info;
        /// <summary>
        /// CPU usage bar. It shares ProgressBar_SizeChanged with the RAM, download and loading
        /// bars, the four progress bars built in this window.
        /// </summary>
        internal ProgressBar prog_bar_cpu_usage;
        internal TextBlock wrappanel_usageinfo_cpu_name_value;
        internal WrapPanel wrappanel_usageinfo_cpu_socket;
        internal TextBlock wrappanel_usageinfo_cpu_socket_desc;
        internal TextBlock wrappanel_usageinfo_cpu_socket_value;
        internal TextBlock wrappanel_usageinfo_cpu_arch_spacer;
        internal TextBlock wrappanel_usageinfo_cpu_arch_desc;
        internal TextBlock wrappanel_usageinfo_cpu_arch_value;
        internal WrapPanel wrappanel_usageinfo_cpu_CPUCores;
        internal TextBlock wrappanel_usageinfo_cpu_CPUCores_desc;
        /// <summary>
        /// Holds a single space that separates the cores label from the cores value in the same
        /// WrapPanel.
        /// </summary>
        internal TextBlock wrappanel_usageinfo_cpu_arch_valsdfsdfue;
        internal TextBlock wrappanel_usageinfo_cpu_CPUCores_value;
        internal Grid Tb_dashboard_border_usage_ram_usage_grid;
        internal Border Tb_dashboard_border_usage_ram_usage;
        internal StackPanel wrappanel_usage_ram_usage;
        internal TextBlock wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc;
        internal TextBlock wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value;
        internal ProgressBar prog_bar_ram_usage;
        internal Grid wrappanel_usageinfo_ram_formattedusageinfo_ram_avail;
        internal TextBlock wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc;
        internal TextBlock wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value;
        internal Grid wrappanel_usageinfo_ram_total_formatted;
        internal TextBlock wrappanel_usageinfo_ram_total_formatted_desc;
        internal TextBlock wrappanel_usageinfo_ram_total_formatted_value;
        internal Grid Tb_dashboard_border_usage_diskPanel_grid;
        internal Border Tb_dashboard_border_usage_diskPanel;
        internal WrapPanel wrappanel_usage_diskPanel;
        /// <summary>
        /// Inner drive panel inside the disk card's WrapPanel. The hint TextBlock is its only child
        /// at build time.
        /// </summary>
        internal WrapPanel usage_diskPanel;
        internal TextBlock hinweisTextBlock;

        #endregion

        #region Tools tab

        /// <summary>
        /// Index 1 of tabControl. Its content is a WrapPanel of seven shortcut cards, added in the
        /// order tools, system tools, network, user actions, system actions, admin actions, Windows
        /// settings.
        /// </summary>
        internal TabItem Tab_Tools;
        internal WrapPanel wrappanel_shortcuts;
        internal Grid border_shortcuts_tools_grid;
        internal Border border_shortcuts_tools;
        internal WrapPanel wrappanel_shortcuts_tools_content;
        internal WrapPanel wrappanel_shortcuts_tools_text;
        internal TextBlock textblock_shortcuts_tools_text;
        internal WrapPanel tools_shortcuts_buttons_all;
        internal WrapPanel tools_shortcuts_buttons_row1;
        internal Button Button_start_cmd;
        internal Button Button_start_ps;
        internal WrapPanel tools_shortcuts_buttons_row3;
        internal Button Button_start_taskmgr;
        internal Button Button_start_eventvwr;
        internal Grid border_shortcuts_tools_system_grid;
        internal Border border_shortcuts_tools_system;
        internal WrapPanel wrappanel_shortcuts_tools_system_content;
        internal WrapPanel wrappanel_shortcuts_tools_system_text;
        internal TextBlock textblock_shortcuts_tools_system_text;
        internal WrapPanel tools_shortcuts_tools_system_buttons_all;
        internal WrapPanel tools_shortcuts_system_buttons_row1;
        internal Button Button_start_dxdiag;
        internal Button Button_start_msconfig;
        internal WrapPanel tools_shortcuts_buttons_row4;
        internal Button Button_start_services;
        internal Button Button_start_regedit;
        internal Grid stackpanel_shortcuts_network_grid;
        internal Border stackpanel_shortcuts_network;
        internal WrapPanel wrappanel_shortcuts_network_content;
        internal WrapPanel wrappanel_shortcuts_network_text;
        internal TextBlock textblock_shortcuts_network_text;
        internal WrapPanel stackpanel_shortcuts_network_buttons_all;
        internal Border shortcuts_network_header_infolabel_icon_row0_leftcolor;
        internal TextBlock shortcuts_network_header_infolabel_icon_row0;
        internal TextBlock shortcuts_network_header_infolabel_text_row0;
        internal WrapPanel stackpanel_shortcuts_network_buttons_row2;
        internal Button Button_show_ipconfig;
        internal Button Button_renew_ipconfig;
        internal Grid border_shortcuts_useractions_grid;
        internal Border border_shortcuts_useractions;
        internal WrapPanel wrappanel_shortcuts_usersettings;
        internal WrapPanel wrappanel_shortcuts_useractions_text;
        internal TextBlock textblock_shortcuts_useractions_text;
        internal WrapPanel stackpanel_shortcuts_useractions_buttons_row1;
        internal Button Button_shortcuts_useractions_cleartempfiles;
        internal Button Button_update_cleariconcache;
        internal WrapPanel stackpanel_shortcuts_useractions_buttons_row2;
        internal Button Button_pc_control_logoff;
        internal Grid border_shortcuts_systemactions_grid;
        internal Border border_shortcuts_systemactions;
        internal WrapPanel wrappanel_shortcuts_systemactions_content;
        internal WrapPanel wrappanel_shortcuts_systemactions_text;
        internal TextBlock textblock_shortcuts_systemactions_text;
        internal WrapPanel stackpanel_shortcuts_systemactions_buttons_all;
        internal WrapPanel wrappanel_software_feature_buttons;
        internal Button Button_update_winpackages;
        internal Button Button_WinUpdateCheck;
        /// <summary>
        /// Whole content of Button_WinUpdateCheck, and the element that carries the two transforms
        /// below. Those transforms move the text only, never the button frame.
        /// </summary>
        internal TextBlock LoadingText_Button_WinUpdateCheck;
        /// <summary>
        /// First member of the text's TransformGroup. It is applied before the rotation that
        /// follows it in the group.
        /// </summary>
        internal System.Windows.Media.ScaleTransform ScaleTransform_Button_WinUpdateCheck;
        /// <summary>
        /// Second member of the group. It rotates the text after the scale has been applied.
        /// </summary>
        internal System.Windows.Media.RotateTransform RotateTransformLadeKreis_Button_WinUpdateCheck;
        internal WrapPanel stackpanel_shortcuts_systemactions_buttons_row1;
        internal Button Button_shortcuts_useractions_gpupdate;
        internal Button Button_ShowExecutionPolicy;
        internal WrapPanel stackpanel_shortcuts_systemactions_buttons_row3;
        internal Button Button_pc_control_shutdown;
        internal Button Button_pc_control_restart;
        internal Grid border_shortcuts_adminactions_grid;
        internal Border border_shortcuts_adminactions;
        internal WrapPanel wrappanel_shortcuts_adminactions_content;
        internal WrapPanel wrappanel_shortcuts_adminactions_text;
        internal TextBlock textblock_shortcuts_adminactions_text;
        internal WrapPanel stackpanel_shortcuts_adminactions_buttons_all;
        internal Border shortcuts_adminactions_header_infolabel_icon_row0_leftcolor;
        internal TextBlock shortcuts_adminactions_header_infolabel_icon_row0;
        internal TextBlock shortcuts_adminactions_header_infolabel_text_row0;
        internal WrapPanel stackpanel_shortcuts_adminactions_buttons_row2;
        internal Button Button_shortcuts_useractions_create_new_user;
        internal Button Button_shortcuts_sfc_scannow;
        internal Grid border_shortcuts_pcsettings_grid;
        internal Border border_shortcuts_pcsettings;
        internal WrapPanel stackpanel_shortcuts_pcsettings;
        internal TextBlock textblock_linkstosettings;
        internal WrapPanel stackpanel_shortcuts_pcsettings_buttons;
        internal Button Button_linktosysteminfo;
        internal Button Button_LinkToKnownWifiSettings;
        internal Button Button_LinkToChangeDesktopWallpaperSettings;
        internal Button Button_LinkToChangeNightLightInSettings;

        #endregion

        #region PC info tab

        internal TabItem Tab_PC_Info;
        internal Grid border_pcinfo_runtimeInfo_grid;
        internal Border border_pcinfo_runtimeInfo;
        /// <summary>
        /// Label fields here are TextBoxes with fixed label text. Value fields are TextBoxes left
        /// empty for other code to fill, and a TextBox lets the user select and copy its text.
        /// </summary>
        internal TextBox txt_pc_info_OS;
        internal TextBox txt_osNameLabel;
        internal TextBox txt_osNameLabelContent;
        internal TextBox txt_osVersionLabel;
        /// <summary>
        /// Value field built as a TextBlock, unlike the TextBox values around it, so its text
        /// cannot be selected.
        /// </summary>
        internal TextBlock txt_osVersionLabelContent_os_build_check;
        internal TextBox txt_Var_dotnetVersioninfo;
        internal TextBox txt_Var_dotnetVersioninfoContent;
        internal TextBox txt_ipadressinfo;
        internal TextBox txt_ipadressinfoContent;
        internal TextBox txt_hostnameLabel;
        internal TextBox txt_hostnameLabelContent;
        internal TextBox txt_usernameLabel;
        internal TextBox txt_usernameLabelContent;
        internal TextBox txt_pcinfo_darkmodeinfo;
        internal TextBox txt_pcinfo_darkmodeinfoContent;
        internal TextBox txt_pcinfo_logginginfo;
        internal TextBox txt_pcinfo_logginginfoContent;
        /// <summary>
        /// Label built as a TextBlock, while its value field right after it is a TextBox.
        /// </summary>
        internal TextBlock txt_osstarttime;
        internal TextBox txt_osstarttimeContent;
        internal TextBox txt_appstarttime;
        internal TextBox txt_appstarttimeContent;
        internal TextBox txt_SystemDirectory;
        internal TextBox txt_SystemDirectoryContent;
        internal TextBox txt_CurrentVerzeichnis;
        internal TextBox txt_CurrentVerzeichnisContent;
        internal Grid border_pcinfo_hwInfo_grid;
        internal Border border_pcinfo_hwInfo;
        internal TextBox txt_pc_info_hardware;
        internal TextBox txt_pc_info_hardware_cpu_name;
        internal TextBox txt_pc_info_hardware_cpu_nameContent;
        internal TextBox txt_pc_info_hardware_cpu_architecture;
        internal TextBox txt_pc_info_hardware_cpu_architectureContent;
        internal TextBox txt_pc_info_hardware_cpu_socket;
        internal TextBox txt_pc_info_hardware_cpu_socketContent;
        internal TextBox txt_cpuCoreLabel;
        internal TextBox txt_cpuCoreLabelContent;
        internal TextBox txt_pc_info_hardware_ram;
        internal TextBox txt_pc_info_hardware_ramContent;
        internal TextBox txt_pc_info_hardware_baseboard_name;
        internal TextBox txt_pc_info_hardware_baseboard_nameContent;
        internal TextBox txt_pc_info_hardware_baseboard_bios;
        internal TextBox txt_pc_info_hardware_baseboard_biosContent;
        internal TextBox txt_pc_info_hardware_gpu_name;
        internal TextBox txt_pc_info_hardware_gpu_nameContent;
        internal TextBox txtDisplayRes;
        internal TextBox txtDisplayResContent;
        internal Grid tb_pcinfo_border_ids_grid;
        internal Border tb_pcinfo_border_ids;
        internal TextBox txt_pc_info_hardwareIDs_info;
        internal TextBox txt_hardwareId;
        internal TextBox txt_hardwareIdContent;
        internal TextBox txtProcessorId;
        internal TextBox txtProcessorIdContent;
        internal TextBox txtHardDriveId;
        internal TextBox txtHardDriveIdContent;
        internal TextBox txtMotherboardId;
        internal TextBox txtMotherboardIdContent;

        #endregion

        #region Monitoring tab

        /// <summary>
        /// Index 3 of tabControl. The tab holds a single card with the monitoring start button and
        /// the log picker.
        /// </summary>
        internal TabItem Tab_Monitoring;
        internal WrapPanel wrappannel_monitoring_allcontent;
        internal Grid wrappannel_monitoring_allcontent_border_grid;
        internal Border wrappannel_monitoring_allcontent_border;
        internal Label label_monitoring;
        internal Border servermonitoring_textblock_supported_os_border;
        internal Border servermonitoring_textblock_supported_os_leftcolor;
        internal TextBlock servermonitoring_textblock_supported_os_icon;
        internal TextBlock servermonitoring_textblock_supported_os;
        internal TextBlock tb_monitoring_label_startmonitoring;
        internal Button Button_start_monitoring;
        internal TextBlock tb_monitoring_label_openlogs;
        /// <summary>
        /// Log picker whose item order is fixed in BuildMonitoringTab. It has no SelectionChanged
        /// handler, so choosing an item alone starts nothing.
        /// </summary>
        internal ComboBox ComboBox_logs;
        internal WrapPanel stackpanel_monitoring_openlogspanel_buttons;
        internal Button ComboBox_logs_run;

        #endregion

        #region File manager tab

        /// <summary>
        /// Index 4 of tabControl. Besides its content, the TabItem carries a KeyDown handler for
        /// keys that bubble up from the two panes.
        /// </summary>
        internal TabItem Tab_AdmiFile;
        internal Grid Tb_dashboard_wrappannel_FileManger_grid;
        internal Border Tb_dashboard_wrappannel_FileManger;
        internal Grid Tb_AdmiFile_header_grid;
        internal WrapPanel Tb_dashboard_wrappannel_FileManger_module_icon;
        internal TextBlock Tb_dashboard_wrappannel_FileManger_warning_text;
        internal TextBlock Tb_dashboard_wrappannel_FileManger_warning_text_keybinding;
        internal TextBlock LeftDriveBox_label;
        internal TextBlock LeftPathBox_label;
        /// <summary>
        /// Created empty. Each drive box has its own SelectionChanged handler, while both path
        /// boxes share one KeyDown handler.
        /// </summary>
        internal ComboBox LeftDriveComboBox;
        internal TextBox LeftPathBox;
        internal Button AdmiFile_button_leftpath_up;
        /// <summary>
        /// Left file grid, read-only. Its GotFocus handler is separate from the right grid's, so
        /// the two panes can be told apart by which handler ran.
        /// </summary>
        internal DataGrid LeftFileDataGrid;
        internal Button CopyButton;
        internal Button MoveButton;
        internal Button FileDeleteButton;
        internal Button FileRenameButton;
        internal TextBlock RightDriveBox_label;
        internal TextBlock RightPathBox_label;
        internal ComboBox RightDriveComboBox;
        internal TextBox RightPathBox;
        internal Button AdmiFile_button_rightpath_up;
        /// <summary>
        /// Right file grid. It uses the same double-click and PreviewKeyDown handlers as the left
        /// grid and has its own GotFocus handler.
        /// </summary>
        internal DataGrid RightFileDataGrid;

        #endregion

        #region App deployment tab

        /// <summary>
        /// Index 5 of tabControl; its header reads Software.
        /// </summary>
        internal TabItem Tab_AppDeploy;
        internal Grid KRB_AppDeploy_Main_Border_grid;
        internal Border KRB_AppDeploy_Main_Border;
        internal Label label_software;
        internal Border AppDeploy_header_infolabel_icon_row0_leftcolor;
        internal TextBlock AppDeploy_header_infolabel_icon;
        internal TextBlock AppDeploy_header_infolabel_systemarch_text;
        internal TextBlock AppDeploy_header_infolabel_packagelanguage_text;
        /// <summary>
        /// Package picker, created here without items and without a SelectionChanged handler.
        /// </summary>
        internal ComboBox ComboBox_installapps;
        internal Button Button_ComboBox_installapps_run;
        /// <summary>
        /// Icon part of the run button. The scale and rotate transforms below act on this icon
        /// only, not on the button text beside it.
        /// </summary>
        internal TextBlock Button_ComboBox_installapps_run_icon;
        internal System.Windows.Media.ScaleTransform ScaleTransformAppDeploy;
        internal System.Windows.Media.RotateTransform RotateTransformLadeKreisAppDeploy;
        internal TextBlock Button_ComboBox_installapps_run_text;
        internal TextBlock textblock_appdeploy_downloadstatus;
        /// <summary>
        /// Download bar that shares ProgressBar_SizeChanged with the other three progress bars.
        /// </summary>
        internal ProgressBar KRB_AppDeploy_downloadstatus_progressBar;
        internal Grid KRB_AppDeploy_InstallStatus_Border_grid;
        internal Border KRB_AppDeploy_InstallStatus_Border;
        internal TextBlock textblock_appdeploy_installstatus;
        /// <summary>
        /// TextBox in the install-status card, placed below its heading text.
        /// </summary>
        internal TextBox logTextBox;

        #endregion

        #region AD control tab

        /// <summary>
        /// Index 6 of tabControl, holding the user-function and system-function button groups.
        /// </summary>
        internal TabItem Tab_AD_Control;
        internal WrapPanel stackpanel_adcontrol_allcontent;
        internal Grid stackpanel_adcontrol_new_grid;
        internal Border stackpanel_adcontrol_new;
        internal Label label_adcontrol;
        internal Border stackpanel_adcontrol_new_textblock_supported_os_border;
        internal Border stackpanel_adcontrol_new_textblock_supported_os_leftcolor;
        internal TextBlock stackpanel_adcontrol_new_textblock_supported_os_icon;
        internal TextBlock stackpanel_adcontrol_new_textblock_supported_os;
        internal TextBlock tb_adcontrol_label_userfunctions;
        internal WrapPanel stackpanel_adcontrol_new_buttons_userfunctions;
        internal Button Button_createaduser;
        internal Button Button_adcontrol_user_delete;
        internal Button Button_adcontrol_user_unlock;
        internal Button Button_adcontrol_user_pwdreset;
        internal TextBlock tb_adcontrol_label_systemfunctions;
        internal WrapPanel stackpanel_adcontrol_new_buttons_systemfunctions;
        internal Button Button_adcontrol_pxe_activation;
        internal Button Button_adcontrol_remoteshutdown;

        #endregion

        #region Automations tab

        /// <summary>
        /// Index 7 of tabControl. Its one StackPanel holds four automations, each with its own
        /// inputs, save button or checkbox handlers.
        /// </summary>
        internal TabItem Tab_Automations;
        internal WrapPanel stackpanel_automations_allcontent;
        internal Grid stackpanel_automations_allcontent_border_grid;
        internal Border stackpanel_automations_allcontent_border;
        internal Label label_automations;
        internal TextBlock Tb_automations_content_header_infotext;
        internal TextBlock Tb_automations_content_label;
        /// <summary>
        /// The write-log, auto-update, auto-dark-mode and auto-brightness controls carry a
        /// Tb_settings_content prefix, but BuildAutomationsTab creates them on the automations tab,
        /// not the settings tab.
        /// </summary>
        internal TextBlock Tb_settings_content_Dashboard_localsystemstate_writelogfiles_icon;
        internal TextBlock Tb_settings_content_Dashboard_localsystemstate_writelogfiles_label;
        internal TextBlock Tb_settings_content_Dashboard_localsystemstate_writelogfiles_desc;
        internal CheckBox Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox;
        internal TextBlock Tb_settings_content_autoappupdate_icon;
        internal TextBlock Tb_settings_content_autoappupdate_label;
        internal TextBlock Tb_settings_content_autoappupdate_desc;
        internal CheckBox Tb_settings_content_autoappupdate_checkbox;
        internal TextBlock Tb_settings_content_AutoSwitchDarkMode_icon;
        internal TextBlock Tb_settings_content_AutoSwitchDarkMode_label;
        internal TextBlock Tb_settings_content_AutoSwitchDarkMode_desc;
        /// <summary>
        /// Start time box of the dark-mode automation. The description asks for HH:mm, and this
        /// builder attaches no input check to it.
        /// </summary>
        internal TextBox Tb_settings_content_AutoSwitchDarkMode_inputStartTime;
        internal TextBlock Tb_settings_content_AutoSwitchDarkMode_spacer;
        internal TextBox Tb_settings_content_AutoSwitchDarkMode_inputEndTime;
        internal Button Tb_settings_content_AutoSwitchDarkMode_input_savebutton;
        /// <summary>
        /// Enable switch for the dark-mode automation. It is separate from the save button, which
        /// has its own Click handler for the two time boxes.
        /// </summary>
        internal CheckBox Tb_settings_content_AutoSwitchDarkMode_checkbox;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_icon;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_label;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_desc;
        internal TextBox Tb_settings_content_AutoSetDisplayBrightness_inputStartTime;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_spacer;
        internal TextBox Tb_settings_content_AutoSetDisplayBrightness_inputEndTime;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_spacer2;
        /// <summary>
        /// Normal brightness level, entered as free text next to a % label.
        /// </summary>
        internal TextBox Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_percent1;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_spacer4;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_spacer3;
        /// <summary>
        /// Dimmed brightness level, entered as free text next to a % label.
        /// </summary>
        internal TextBox Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel;
        internal TextBlock Tb_settings_content_AutoSetDisplayBrightness_percent2;
        internal Button Tb_settings_content_AutoSetDisplayBrightness_input_savebutton;
        internal CheckBox Tb_settings_content_AutoSetDisplayBrightness_checkbox;

        #endregion

        #region Beta features tab

        /// <summary>
        /// Index 8 of tabControl. Its card uses a WrapPanel, not a StackPanel, for the content.
        /// </summary>
        internal TabItem Tab_Beta_features;
        internal WrapPanel stackpanel_betafeatures_allcontent;
        internal Grid stackpanel_betafeatures_allcontent_grid;
        internal Border stackpanel_betafeatures_allcontent_border;
        internal WrapPanel wrappanel_betafeatures;
        internal Label label_betafeatures;
        internal TextBlock wrappanel_betafeatures_desc_text;
        internal Border Betafeatures_header_infolabel_icon_row0_leftcolor;
        internal TextBlock Betafeatures_header_infolabel_icon_row0;
        internal TextBlock Betafeatures_header_infolabel_icon_row0_text_headline;
        internal TextBlock Betafeatures_header_infolabel_icon_row0_text_subtext;
        internal TextBlock tb_betafeatures_new_features_label;
        internal Button Button_pc_control_restart_into_uefi;
        internal TextBlock tb_betafeatures_activated_features_label;
        /// <summary>
        /// Starts empty; it is the last element of the beta card.
        /// </summary>
        internal TextBlock tb_betafeatures_activated_features_content;

        #endregion

        #region Developer tab

        /// <summary>
        /// Index 9 of tabControl. It is created collapsed and disabled, yet still holds index 9, so
        /// Settings and Help stay at 10 and 11.
        /// </summary>
        internal TabItem Tab_Dev_page;
        internal WrapPanel stackpanel_devtab_allcontent;
        internal Grid stackpanel_devtab_allcontent_grid;
        internal Border stackpanel_devtab_allcontent_border;
        internal Label label_devpage;
        internal Border DevTab_header_infolabel_icon_row0_leftcolor;
        internal TextBlock DevTab_header_infolabel_icon_row0;
        internal TextBlock DevTab_header_infolabel_icon_row0_text_headline;
        internal TextBlock tb_devpage_label_ExceptionButtons;
        internal Button Button_devpage_CauseGeneralException;
        internal Button Button_devpage_CauseNullReferenceException;
        internal Button Button_devpage_CauseDivideByZeroException;
        internal Button Button_devpage_CauseArgumentException;
        internal Button Button_devpage_CauseFileNotFoundException;
        internal Button Button_devpage_CauseIndexOutOfRangeException;
        internal Button Button_devpage_CauseKeyNotFoundException;
        internal Button Button_devpage_CauseFormatException;
        internal TextBlock tb_betafeatures_newshortcuts_label;
        internal Button Button_ShowCustomMessageBox;
        internal Button Button_ShowDefaultMessageBox;
        internal Button Button_ShowExampleProgressWindows;
        /// <summary>
        /// Its content is the LoadingText TextBlock rather than a string, so the transforms act on
        /// the glyph only.
        /// </summary>
        internal Button StartButton;
        internal TextBlock LoadingText;
        /// <summary>
        /// Scale part of LoadingText's TransformGroup. The field shares its simple name with its
        /// type, so in expressions inside this class the bare name ScaleTransform means this field.
        /// </summary>
        internal System.Windows.Media.ScaleTransform ScaleTransform;
        internal System.Windows.Media.RotateTransform RotateTransformLadeKreis;
        /// <summary>
        /// Collapsed, indeterminate bar on the developer tab. It shares ProgressBar_SizeChanged
        /// with the other progress bars.
        /// </summary>
        internal ProgressBar LoadingProgressBar;
        internal TextBlock tb_betafeatures_testnotifications_label;
        internal Button Button_sendTestNotification;
        internal Button Button_border_bottom_send500TestNotification;
        internal TextBlock tb_devpage_label_license_actions;
        internal Button Button_devpage_EncryptLicenseFile;

        #endregion

        #region Settings tab

        /// <summary>
        /// Index 10 of tabControl. Its single StackPanel card holds every app setting, from
        /// language to reset.
        /// </summary>
        internal TabItem Tab_Settings;
        internal WrapPanel stackpanel_settings_allcontent;
        internal Grid stackpanel_settings_allcontent_grid;
        internal Border stackpanel_settings_allcontent_border;
        internal Label label_settings;
        internal TextBlock Tb_settings_content_header_infotext;
        internal TextBlock textblock_settings_settingsfilepathtext_info_tooltip;
        internal TextBlock Tb_settings_content_applanguage_icon;
        internal TextBlock Tb_settings_content_applanguage_label;
        internal TextBlock Tb_settings_content_applanguage_desc;
        /// <summary>
        /// Collapsed notice whose TextBlock child carries the restart action.
        /// </summary>
        internal Border RestartBorder;
        /// <summary>
        /// Settings-tab language picker. It holds one item, tagged "en", and starts with no
        /// selection.
        /// </summary>
        internal ComboBox LanguageSelector;
        internal TextBlock Tb_settings_content_betafeatures_icon;
        internal TextBlock Tb_settings_content_betafeatures_label;
        internal TextBlock Tb_settings_content_betafeatures_desc;
        internal CheckBox Tb_settings_content_betafeatures_checkbox;
        internal TextBlock Tb_settings_content_expertmode_icon;
        internal TextBlock Tb_settings_content_expertmode_label;
        internal TextBlock Tb_settings_content_expertmode_desc;
        internal CheckBox Tb_settings_content_expertmode_checkbox;
        internal TextBlock Tb_settings_content_enable_online_services_icon;
        internal TextBlock Tb_settings_content_enable_online_services_label;
        internal TextBlock Tb_settings_content_enable_online_services_desc;
        internal CheckBox Tb_settings_content_enable_online_services_checkbox;
        internal TextBlock Tb_settings_content_appautostart_icon;
        internal TextBlock Tb_settings_content_appautostart_label;
        internal TextBlock Tb_settings_content_appautostarte_desc;
        /// <summary>
        /// Autostart picker filled from AutoStartItems, so its indexes match the first-setup
        /// autostart picker.
        /// </summary>
        internal ComboBox Tb_settings_content_appautostart_combobox;
        internal TextBlock Tb_settings_content_StartAppMinimized_icon;
        internal TextBlock Tb_settings_content_StartAppMinimized_label;
        internal TextBlock Tb_settings_content_StartAppMinimized_desc;
        internal CheckBox Tb_settings_content_StartAppMinimized_checkbox;
        internal TextBlock Tb_settings_content_AppStayOpenInBackground_icon;
        internal TextBlock Tb_settings_content_AppStayOpenInBackground_label;
        internal TextBlock Tb_settings_content_AppStayOpenInBackground_desc;
        internal CheckBox Tb_settings_content_AppStayOpenInBackground_checkbox;
        internal TextBlock Tb_settings_content_Minimize_to_tray_icon;
        internal TextBlock Tb_settings_content_Minimize_to_tray_label;
        internal TextBlock Tb_settings_content_Minimize_to_tray_desc;
        internal CheckBox Tb_settings_content_Minimize_to_tray_checkbox;
        internal TextBlock Tb_settings_content_username_icon;
        internal TextBlock Tb_settings_content_username_label;
        internal TextBlock Tb_settings_content_username_desc;
        internal TextBox Tb_settings_content_username_input;
        internal Button Tb_settings_content_username_savebutton;
        internal TextBlock Tb_settings_content_theme_icon;
        internal TextBlock Tb_settings_content_theme_label;
        internal TextBlock Tb_settings_content_theme_desc;
        /// <summary>
        /// Settings-tab theme picker filled from ThemeItems. It shares
        /// ComboBox_theme_SelectionChanged with the first-setup theme picker.
        /// </summary>
        internal ComboBox ComboBox_theme_settingstab;
        internal TextBlock Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_icon;
        internal TextBlock Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_label;
        internal TextBlock Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_desc;
        internal CheckBox Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox;
        internal TextBlock Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_icon;
        internal TextBlock Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_label;
        internal TextBlock Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_desc;
        internal CheckBox Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox;
        internal TextBlock Tb_settings_content_resetsettings_icon;
        internal TextBlock Tb_settings_content_resetsettings_label;
        internal TextBlock Tb_settings_content_resetsettings_desc;
        internal Button Tb_settings_content_resetsettings_button;

        #endregion

        #region Help tab

        /// <summary>
        /// Index 11 of tabControl, the last tab. Its content is a StackPanel of the about card and
        /// the three-column help grid.
        /// </summary>
        internal TabItem Tab_Help;
        internal StackPanel stackpanel_helptab_allcontent;
        internal Grid border_help_aboutthisapp_grid;
        internal Border border_help_aboutthisapp;
        internal WrapPanel wp_help;
        internal TextBlock tb_help;
        internal TextBlock tb_help_text;
        /// <summary>
        /// Three-column help grid inside the Help StackPanel. It holds the tab info card, the
        /// version table and the contact card.
        /// </summary>
        internal Grid wrappanel_help_TabsAndVersioninfo;
        /// <summary>
        /// New ColumnDefinitions default to one star each, so the help grid's width is split in
        /// three equal parts while all three stay at that width.
        /// </summary>
        internal ColumnDefinition helpcol0;
        internal ColumnDefinition helpcol1;
        internal ColumnDefinition helpcol2;
        /// <summary>
        /// Created with the default one-star height, unlike the Auto rows 0 and 2. Inside a
        /// vertical StackPanel the grid gets unlimited height, so this row sizes to its content.
        /// </summary>
        internal RowDefinition helprow1;
        internal Grid border_help_Tabsinfo_grid;
        internal Border border_help_Tabsinfo;
        internal Grid grid_help_Tabsinfo;
        /// <summary>
        /// Rows 1 to 3 of the tab info grid. Row 0 holds the title, and only row 3 gets elements in
        /// BuildHelpTab.
        /// </summary>
        internal RowDefinition grid_help_Tabsinfo_Row_AdmiFile;
        internal RowDefinition grid_help_Tabsinfo_Row_Software;
        internal RowDefinition grid_help_Tabsinfo_Row_betafeatures;
        internal TextBlock textblock_help_tabs;
        internal TextBlock wrappanel_help_TabsAndVersioninfo_betafeatures_title;
        internal TextBlock wrappanel_help_TabsAndVersioninfo_betafeatures_text;
        internal Grid border_help_Versioninfo_grid;
        internal Border border_help_Versioninfo;
        /// <summary>
        /// Named rows of the version table, at indexes 5, 7, 8, 10 and 11. Plain Auto rows sit
        /// between them at 6 and 9.
        /// </summary>
        internal RowDefinition border_help_Versioninfo_Grid_Rows_LicenseFile;
        internal RowDefinition border_help_Versioninfo_Grid_Rows_AppDeploy;
        internal RowDefinition border_help_Versioninfo_Grid_Rows_AppDeployData;
        internal RowDefinition border_help_Versioninfo_Grid_Rows_AdmiFile;
        internal RowDefinition border_help_Versioninfo_Grid_Rows_AdmiBot;
        /// <summary>
        /// Product name in row 0, column 0 of the version table.
        /// </summary>
        internal TextBlock textblock_product_name;
        internal Button Button_OpenInfoDialog;
        internal TextBlock textblock_creator_name;
        /// <summary>
        /// Column headers in row 1 of the version table.
        /// </summary>
        internal TextBlock textblock_version_number_IxnoVio_table_column1;
        internal TextBlock textblock_version_number_IxnoVio_table_column2;
        internal TextBlock textblock_version_number_IxnoVio_table_column3;
        internal TextBlock textblock_version_number_IxnoVio_name;
        internal TextBlock textblock_version_number_IxnoVio_type;
        internal TextBlock textblock_version_number_IxnoVio_version;
        internal TextBlock textblock_version_number_gui_name;
        internal TextBlock textblock_version_number_gui_type;
        internal TextBlock textblock_version_number_gui_version;
        internal TextBlock textblock_version_number_admicore_name;
        internal TextBlock textblock_version_number_admicore_type;
        internal TextBlock textblock_version_number_admicore_version;
        internal TextBlock textblock_version_number_licensefile_name;
        internal TextBlock textblock_version_number_licensefile_type;
        internal TextBlock textblock_version_number_licensefile_version;
        internal TextBlock textblock_version_number_monitoring_name;
        internal TextBlock textblock_version_number_monitoring_type;
        internal TextBlock textblock_version_number_monitoring_version;
        internal TextBlock textblock_version_number_krb_appdeploy_name;
        internal TextBlock textblock_version_number_krb_appdeploy_type;
        internal TextBlock textblock_version_number_krb_appdeploy_version;
        internal TextBlock textblock_version_number_krb_appdeploy_files_name;
        internal TextBlock textblock_version_number_krb_appdeploy_files_type;
        internal TextBlock textblock_version_number_krb_appdeploy_files_version;
        internal TextBlock textblock_version_number_ad_control_name;
        internal TextBlock textblock_version_number_ad_type;
        internal TextBlock textblock_version_number_ad_control_version;
        internal TextBlock textblock_version_number_AdmiFile_name;
        internal TextBlock textblock_version_number_AdmiFile_type;
        internal TextBlock textblock_version_number_AdmiFile_version;
        internal TextBlock textblock_version_number_AdmiBot_name;
        internal TextBlock textblock_version_number_AdmiBot_type;
        internal TextBlock textblock_version_number_AdmiBot_version;
        /// <summary>
        /// Contact card grid, placed in row 2 of the help grid across all three columns.
        /// </summary>
        internal Grid border_helptab_contact_grid;
        internal Border border_helptab_contact;
        internal WrapPanel WrapPanel_helptab_contact;
        internal TextBlock textblock_contact_label;
        /// <summary>
        /// An empty Border, placed between the contact label and the privacy-policy button.
        /// </summary>
        internal Border textblock_contact_icon;
        internal Button Button_OpenPrivacyPolicy;
        internal Border WrapPanel_helptab_contact_spacerline;
        internal WrapPanel WrapPanel_helptab_contact_row1;
        internal TextBlock textblock_contact_text;
        /// <summary>
        /// Text styled as a link through three mouse handlers instead of a Hyperlink element.
        /// </summary>
        internal TextBlock textblock_contact_mailadress;
        internal TextBlock textblock_contact_text_after;
        internal WrapPanel WrapPanel_helptab_contact_desc;
        internal TextBlock textblock_contact_desc;

        #endregion

        #region First setup

        /// <summary>
        /// First-setup landing page. It is collapsed and disabled, and sits in RootGrid row 1
        /// across all columns.
        /// </summary>
        internal ScrollViewer scrollviewer_firstsetup_landingpage;
        internal Grid grid_firstsetup_landingpage_allcontent;
        internal Border FirstSetup_landingpage_MainBorder;
        internal WrapPanel FirstSetup_landingpage_MainBorder_desc;
        internal WrapPanel tb_firstsetup_landingpage_wrappannel_header;
        internal WrapPanel tb_firstsetup_landingpage_wrappannel_header_applogo;
        internal Border tb_firstsetup_landingpage_wrappannel_border_header_applogo;
        internal WrapPanel tb_firstsetup_landingpage_wrappannel_header_title;
        internal TextBlock firstsetup_landingpage_app_title;
        internal ComboBox LanguageSelector_Firstsetup;
        internal WrapPanel Wrappanel_FirstSetup_FeaturePresentation;
        internal TextBlock FirstSetup_FeaturePresentation_KRBAppDeploy_Point;
        internal TextBlock FirstSetup_FeaturePresentation_KRBAppDeploy_Desc;
        internal Button Button_firstsetup_landingpage_nextpage;
        /// <summary>
        /// First-setup settings page. Collapsed and disabled like the landing page, it shares the
        /// same cell and is added after the landing page, so it draws above it when both are shown.
        /// </summary>
        internal ScrollViewer firstsetup_scrollviewer;
        internal Grid grid_firstsetup_allcontent;
        internal Border FirstSetup_MainBorder;
        internal Border tb_firstsetup_settings_wrappannel_border_header_applogo;
        internal TextBlock tb_firstsetup_desc_text;
        /// <summary>
        /// Name input of the first-setup page. Its error text below starts collapsed.
        /// </summary>
        internal TextBox username_input_firstsetup;
        internal TextBlock username_input_firstsetup_error;
        /// <summary>
        /// First-setup theme picker. It is filled from ThemeItems and shares its SelectionChanged
        /// handler with the settings-tab picker.
        /// </summary>
        internal ComboBox ComboBox_theme;
        internal TextBlock Tb_settings_content_enable_online_services_desc_firstsetup;
        internal CheckBox Tb_settings_content_enable_online_services_checkbox_firstsetup;
        internal TextBlock Tb_settings_content_appautostarte_desc_firstsetup;
        internal ComboBox Tb_settings_content_appautostart_combobox_firstsetup;
        internal Button Button_closeFirstSetupWindow;

        #endregion

        #region Popups and overlays

        /// <summary>
        /// Assistant popup. It is a child of RootGrid in cell 0,0, but its content shows in the
        /// popup's own layer.
        /// </summary>
        internal Popup AdmiBotPopup;
        internal Border AdmiBotPopup_border;
        internal TextBlock AdmiBotPopup_header_icon;
        internal TextBlock AdmiBotPopup_header_label;
        internal TextBlock AdmiBotPopup_header_label_versionnumber_label;
        internal TextBlock AdmiBotPopup_header_label_versionnumber;
        internal Button ClearAdmiBotOutput;
        internal Border AdmiBotPopup_label_spacer;
        /// <summary>
        /// Chat history area inside the assistant popup. It appears above the input box in the
        /// popup's StackPanel.
        /// </summary>
        internal RichTextBox ChatOutput;
        internal TextBox UserInput;
        /// <summary>
        /// Send button of the assistant popup. It starts disabled, right below the input box whose
        /// TextChanged handler is attached just before it.
        /// </summary>
        internal Button SendButton;
        /// <summary>
        /// Notification popup, placed relative to ShowMessagesButton.
        /// </summary>
        internal Popup MessagePopup;
        internal Border MessagePopup_border;
        internal TextBlock MessagePopup_label_NotificationNumber;
        internal Button Button_border_bottom_updatemessage;
        internal Button ClearNotificationPopup;
        internal Border MessagePopup_label_spacer;
        /// <summary>
        /// Notification list. Each item is rendered by the Message DataTemplate built in
        /// BuildPopups.
        /// </summary>
        internal ListView MessageList;
        /// <summary>
        /// Tutorial overlay. It is the last element added to RootGrid row 1, so it draws above the
        /// tab control and both first-setup pages when shown.
        /// </summary>
        internal Border border_tutorial;
        internal ScrollViewer ScrollViewer_border_tutorial;
        internal Grid grid_tutorial_usageinfo;
        /// <summary>
        /// Rectangle in row 0 of the tutorial grid, above the row that holds the close button's
        /// grid.
        /// </summary>
        internal Rectangle border_tutorial_usageinfo;
        internal Grid grid_tutorial_usageinfo_columns;
        /// <summary>
        /// Close button of the tutorial. It sits in cell 0,0 of the inner columns grid.
        /// </summary>
        internal Button border_tutorial_closeButton;

        #endregion

        /// <summary>
        /// Builds the named elements of the main window and wires their events.
        /// </summary>
        private void InitializeComponent()
        {
            BuildTitleBar();
            BuildDashboardTab();
            BuildToolsTab();
            BuildPcInfoTab();
            BuildMonitoringTab();
            BuildFileManagerTab();
            BuildAppDeployTab();
            BuildAdControlTab();
            BuildAutomationsTab();
            BuildBetaFeaturesTab();
            BuildDevTab();
            BuildSettingsTab();
            BuildHelpTab();
            BuildFirstSetup();
            BuildPopups();

            Content = RootGrid;
        }

        /// <summary>
        /// Adds a child element to a panel and returns it.
        /// </summary>
        private static T Add<T>(Panel parent, T child) where T : UIElement
        {
            // Appending puts the child last in Children. In a Grid, this also makes it draw above
            // earlier children of the same cell unless Panel.ZIndex differs.
            parent.Children.Add(child);
            // Returning the child typed as T lets a caller create, attach and store an element in
            // one expression, as every field assignment in the builders does.
            return child;
        }

        /// <summary>
        /// Places a child element in a grid cell, adds it to the grid and returns it.
        /// </summary>
        private static T Add<T>(Grid parent, T child, int row, int column, int columnSpan = 1) where T : UIElement
        {
            // Row and column are attached properties, so they can be set before the child joins
            // the grid. Grid clamps values beyond its defined rows or columns to the last one.
            Grid.SetRow(child, row);
            Grid.SetColumn(child, column);
            // Setting the span every time resets any earlier span on the child. The default of 1
            // matches Grid's own default, and RootGridColumns as the span makes an element cover
            // RootGrid's full width.
            Grid.SetColumnSpan(child, columnSpan);
            // With two arguments only the Panel overload applies, because row and column have no
            // defaults here. This call therefore appends the child instead of calling itself.
            return Add(parent, child);
        }

        /// <summary>
        /// Adds the given number of Auto-sized rows to a grid.
        /// </summary>
        private static void AddAutoRows(Grid grid, int count)
        {
            // Rows are appended after any existing ones. A count of 0 or less adds nothing, which
            // lets calls interleave with named rows, as in the version table.
            for (int i = 0; i < count; i++)
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
        }

        /// <summary>
        /// Adds one column per width to a grid.
        /// </summary>
        private static void AddColumns(Grid grid, params GridLength[] widths)
        {
            // Columns are appended in argument order, so the first width becomes column 0. Calling
            // with no widths adds nothing.
            foreach (GridLength width in widths)
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = width });
        }

        /// <summary>
        /// One-star width shared by the AddColumns calls. GridLength is a struct, so each
        /// ColumnDefinition stores its own copy.
        /// </summary>
        private static readonly GridLength Star = new GridLength(1, GridUnitType.Star);

        // Columns of RootGrid: logo, left tab bar, title, right tab bar and the three caption
        // buttons. Row 1 content spans all of them.
        private const int RootGridColumns = 7;

        // Theme list: index 0 is a placeholder, 1-16 follow IniFileHandler.GetThemeIndex.
        private static readonly string[] ThemeItems =
        {
            "Select theme", "Light Blue", "Dark Blue", "Light Green", "Green Violet", "Dark Red", "Orange Violet",
            "Pastel Breeze", "Contrast 1 (White)", "Contrast 2 (Black)", "Contrast 3 (Gray)", "Wallpaper 1",
            "Wallpaper 2", "Wallpaper 3", "Wallpaper 4", "Rainbow", "Windows 11 Mica"
        };

        // Autostart list in AutoStartState order.
        private static readonly string[] AutoStartItems = { "Disabled", "Enabled", "Enabled (with logging)" };

        /// <summary>
        /// Adds one ComboBoxItem per text to a combo box.
        /// </summary>
        private static void AddItems(ComboBox box, params string[] texts)
        {
            // Each call creates new ComboBoxItems. Two boxes filled from the same array share no
            // item objects, which one item could not be anyway, yet both get identical indexes.
            foreach (string text in texts)
                box.Items.Add(new ComboBoxItem { Content = text });
        }

        /// <summary>
        /// Builds the title bar, the tab control and the tab bar buttons.
        /// </summary>
        private void BuildTitleBar()
        {
            // Must exist before any other builder runs, since every later placement into RootGrid,
            // and tabControl itself, depends on it.
            RootGrid = new Grid();
            // Created first so the same RowDefinition instance is both stored in
            // Win11MicaRootGridRow and added as row 0.
            Win11MicaRootGridRow = new RowDefinition { Height = GridLength.Auto };
            // Row 0 holds the title bar: the logo panel, the left tab bar, the title, the right tab
            // bar and the caption buttons, each in a column of its own. It is sized Auto, so it
            // grows when the tab-bar panels turn vertical below 675 px.
            RootGrid.RowDefinitions.Add(Win11MicaRootGridRow);
            // Row 1 keeps the default one-star height, so it takes all the window height left
            // after the title bar.
            RootGrid.RowDefinitions.Add(new RowDefinition());
            // Seven columns, matching RootGridColumns. Only column 2, the title, is star-sized, so
            // it absorbs spare width and pushes the right tab bar and caption buttons to the right
            // edge. For example, at 1000 px width with Auto columns totalling 600 px, the title
            // gets 400 px.
            AddColumns(RootGrid, GridLength.Auto, GridLength.Auto, Star, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);

            // The title sits in the star column, so it is measured at that column's width and
            // cannot widen the bar. nameof(Title) in the binding keeps its path in step with the
            // property name.
            Titlebar_Text = Add(RootGrid, new TextBlock { VerticalAlignment = VerticalAlignment.Center }, 0, 2);
            // The title bar shows the window title, which the start-up code sets.
            Titlebar_Text.SetBinding(TextBlock.TextProperty, new Binding(nameof(Title)) { Source = this });

            // Each caption button is 46 px wide, so columns 4 to 6 take 138 px together. Top
            // alignment keeps the buttons at the window's top edge when row 0 grows taller.
            var minimizeButton = Add(RootGrid, new Button { Content = "0", FontFamily = new FontFamily("Marlett"), Width = 46, VerticalAlignment = VerticalAlignment.Top }, 0, 4);
            minimizeButton.Click += Minimize_Click;

            // Marlett glyphs: 0 minimize, 1 maximize, 2 restore (Window_StateChanged swaps 1/2), r close.
            BtnMaximize = Add(RootGrid, new Button { Content = "1", FontFamily = new FontFamily("Marlett"), Width = 46, VerticalAlignment = VerticalAlignment.Top }, 0, 5);
            BtnMaximize.Click += Maximize_Click;

            // The close glyph is a lowercase r. This button, like the minimize button, has no
            // field.
            var closeButton = Add(RootGrid, new Button { Content = "r", FontFamily = new FontFamily("Marlett"), Width = 46, VerticalAlignment = VerticalAlignment.Top }, 0, 6);
            closeButton.Click += Close_Click;

            // Spans all seven columns of row 1. The first-setup pages and the tutorial overlay are
            // later placed in this same cell and cover the tab control when visible.
            tabControl = Add(RootGrid, new TabControl(), 1, 0, RootGridColumns);
            // SelectionChanged is a bubbling routed event, so this handler can also be reached by
            // selection changes from combo boxes and data grids inside the tabs, unless those mark
            // the event handled.
            tabControl.SelectionChanged += TabControl_SelectionChanged;

            // App logo and title
            Tb_dashboard_wrappannel_header_applogo = Add(RootGrid, new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top }, 0, 0);
            // The logo is the Border, its 32 by 32 grid and the image. The app title TextBlock
            // follows it in the same horizontal stack.
            Tb_dashboard_border_header_applogo = Add(Tb_dashboard_wrappannel_header_applogo, new Border());
            // The chained assignment stores the new Grid in the field and sets it as the Border's
            // only child in one step.
            // The fixed size keeps the logo image that AddAppLogoImage adds from growing.
            Tb_dashboard_border_header_applogo.Child = Tb_dashboard_grid_header_applogo = new Grid { Width = 32, Height = 32 };
            // Two-argument Add places the image in cell 0,0 of the single-cell logo grid.
            AppLogoImage = Add(Tb_dashboard_grid_header_applogo, new Image());
            // Fixed text, not bound to Title, unlike Titlebar_Text.
            dashboard_app_title = Add(Tb_dashboard_wrappannel_header_applogo, new TextBlock { Text = "IxnoVio" });

            // Left tab bar buttons
            // UpdateUIForWindowSize turns both tab-bar panels vertical below 675 px.
            stackpanel_tabbar_buttons_left = Add(RootGrid, new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top }, 0, 1);
            // The bell button comes first in the left bar and the assistant button second.
            ShowMessagesButton = Add(stackpanel_tabbar_buttons_left, new Button());
            ShowMessagesButton.Click += ShowMessagesButton_Click;
            // A StackPanel is vertical by default, so the bell glyph sits above the count badge.
            ShowMessagesButton.Content = wrappanel_ShowMessagesButton_label = new StackPanel();
            Add(wrappanel_ShowMessagesButton_label, new TextBlock { Text = "🔔" });
            NotificationBellButton_CurrentNumber_border = Add(wrappanel_ShowMessagesButton_label, new Border());
            // Border and text are both stored, so code can change the number and the badge
            // separately.
            NotificationBellButton_CurrentNumber_border.Child = NotificationBellButton_CurrentNumber = new TextBlock();
            ShowAdmiBotButton = Add(stackpanel_tabbar_buttons_left, new Button { Content = "AdmiBot" });
            ShowAdmiBotButton.Click += ShowAdmiBotButton_Click;

            // Right tab bar buttons
            stackpanel_tabbar_buttons_right = Add(RootGrid, new StackPanel { Orientation = Orientation.Horizontal, VerticalAlignment = VerticalAlignment.Top }, 0, 3);
            // Help comes before Settings in the right bar, each with its own Click handler.
            Button_Open_Tab_Help = Add(stackpanel_tabbar_buttons_right, new Button { Content = "Help" });
            Button_Open_Tab_Help.Click += Button_Open_Tab_Help_Click;
            Button_Open_Tab_Settings = Add(stackpanel_tabbar_buttons_right, new Button { Content = "Settings" });
            Button_Open_Tab_Settings.Click += Button_Open_Tab_Settings_Click;
        }

        /// <summary>
        /// Builds the dashboard tab with header, usage widgets and disk panel.
        /// </summary>
        private void BuildDashboardTab()
        {
            // Name is set here because elements built in code get no Name from the field holding
            // them. The string matches the field name.
            tabControl.Items.Add(Tab_Dashboard = new TabItem { Name = "Tab_Dashboard", Header = "Dashboard" });
            // Content chain: TabItem, ScrollViewer, then the card WrapPanel, each stored in its
            // own field.
            Tab_Dashboard.Content = ScrollViewer_Tab_Dashboard = new ScrollViewer();
            ScrollViewer_Tab_Dashboard.Content = Tb_dashboard_wrappannel_all = new WrapPanel();

            // Header
            Tb_dashboard_wrappannel_border_header_grid = Add(Tb_dashboard_wrappannel_all, new Grid());
            // Two-argument Add places the border in cell 0,0 of its one-cell grid.
            Tb_dashboard_wrappannel_border_header = Add(Tb_dashboard_wrappannel_border_header_grid, new Border());
            Tb_dashboard_wrappannel_border_header.Child = Tb_dashboard_wrappannel_header = new Grid();
            // One row per header child.
            AddAutoRows(Tb_dashboard_wrappannel_header, 6);
            // Row 0 of the header grid. The time, the hidden time text, the refresh button and the
            // two update texts share one wrapping line.
            Tb_dashboard_wrappannel_header_time = Add(Tb_dashboard_wrappannel_header, new WrapPanel(), 0, 0);
            dashboard_time = Add(Tb_dashboard_wrappannel_header_time, new TextBlock());
            txtblock_time = Add(Tb_dashboard_wrappannel_header_time, new TextBlock { Visibility = Visibility.Collapsed });
            Button_dashboard_appupdate_icon = Add(Tb_dashboard_wrappannel_header_time, new Button { Content = "⭮" });
            Button_dashboard_appupdate_icon.Click += Button_dashboard_appupdate_icon_Click;
            txtblock_dashboard_appupdate_label = Add(Tb_dashboard_wrappannel_header_time, new TextBlock());
            txtblock_dashboard_appupdate = Add(Tb_dashboard_wrappannel_header_time, new TextBlock());
            // Rows 1 to 5 take one element each: user name, restart and admin buttons, license
            // text, feedback button and the second link button.
            txtblock_username = Add(Tb_dashboard_wrappannel_header, new TextBlock(), 1, 0);
            Tb_dashboard_wrappannel_header_buttons_wrappannel = Add(Tb_dashboard_wrappannel_header, new WrapPanel(), 2, 0);
            Button_app_restart = Add(Tb_dashboard_wrappannel_header_buttons_wrappannel, new Button { Content = "Restart" });
            Button_app_restart.Click += Button_app_restart_Click;
            Button_run_app_as_admin = Add(Tb_dashboard_wrappannel_header_buttons_wrappannel, new Button { Content = "Run as admin" });
            Button_run_app_as_admin.Click += Button_run_app_as_admin_Click;
            Tb_dashboard_wrappannel_header_license = Add(Tb_dashboard_wrappannel_header, new WrapPanel(), 3, 0);
            txtblock_license_status_text = Add(Tb_dashboard_wrappannel_header_license, new TextBlock());
            // Left alignment keeps the button at its natural width instead of stretching across
            // the header column.
            Button_border_bottom_sendfeedback = Add(Tb_dashboard_wrappannel_header, new Button { Content = "Send feedback", HorizontalAlignment = HorizontalAlignment.Left }, 4, 0);
            Button_border_bottom_sendfeedback.Click += Button_border_bottom_sendfeedback_Click;
            Button_open_discord_server_invitation = Add(Tb_dashboard_wrappannel_header, new Button { Content = "Discord", HorizontalAlignment = HorizontalAlignment.Left }, 5, 0);
            Button_open_discord_server_invitation.Click += Button_open_discord_server_invitation_Click;

            // Dev mode warning box
            Dashboard_DevModeWarningBox_grid = Add(Tb_dashboard_wrappannel_all, new Grid { Visibility = Visibility.Collapsed, IsEnabled = false });
            Dashboard_DevModeWarningBox = Add(Dashboard_DevModeWarningBox_grid, new Border());
            // The warning text is the border's only child and is fixed here.
            Dashboard_DevModeWarningBox.Child = Dashboard_DevModeWarningBox_header_infolabel_icon_row0 = new TextBlock { Text = "⚠ Development mode" };

            // Usage info top
            Tb_dashboard_wrappannel_header_appupdate_border_all_grid = Add(Tb_dashboard_wrappannel_all, new Grid());
            Tb_dashboard_wrappannel_header_appupdate_border_all = Add(Tb_dashboard_wrappannel_header_appupdate_border_all_grid, new Border());
            // SizeChanged fires after layout whenever the border's rendered size changes,
            // including its first layout, so the handler also runs once at start-up.
            Tb_dashboard_wrappannel_header_appupdate_border_all.SizeChanged += Tb_dashboard_wrappannel_header_appupdate_border_all_SizeChanged;
            Tb_dashboard_wrappannel_header_appupdate_border_all.Child = Tb_dashboard_grid_usageinfo_top = new Grid();
            // 5 columns and 3 rows: the label and the right-side panel sit in columns 0 and 4 of
            // row 0. SetNormalUsageInfoLayout and SetSmallUsageInfoLayout place the PC type,
            // brightness and dark mode blocks in columns 1 to 3.
            AddColumns(Tb_dashboard_grid_usageinfo_top, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto, GridLength.Auto);
            AddAutoRows(Tb_dashboard_grid_usageinfo_top, 3);
            // Cell 0,0 of the usage grid: the label stack that holds the PC-type text.
            Tb_dashboard_wrappanel_usageinfo_top_label = Add(Tb_dashboard_grid_usageinfo_top, new StackPanel(), 0, 0);
            Tb_dashboard_wrappanel_usageinfo_top_pctype_text = Add(Tb_dashboard_wrappanel_usageinfo_top_label, new TextBlock());
            // Cell 0,1: the PC-type WrapPanel, which in turn holds the energy-mode panel.
            Tb_dashboard_wrappanel_usageinfo_top_pctype = Add(Tb_dashboard_grid_usageinfo_top, new WrapPanel(), 0, 1);

            // Energy mode
            Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel = Add(Tb_dashboard_wrappanel_usageinfo_top_pctype, new WrapPanel());
            Tb_dashboard_wrappanel_usageinfo_top_energymode_text = Add(Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel, new TextBlock { Text = "Energy mode" });
            // Three energy-mode buttons in power-saver, balanced, high-performance order, each
            // with its own Click handler.
            Button_Dashboard_energymode_PowerSaver = Add(Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel, new Button { Content = "Power saver" });
            Button_Dashboard_energymode_PowerSaver.Click += Button_Dashboard_energymode_PowerSaver_Click;
            Button_Dashboard_energymode_Balanced = Add(Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel, new Button { Content = "Balanced" });
            Button_Dashboard_energymode_Balanced.Click += Button_Dashboard_energymode_Balanced_Click;
            Button_Dashboard_energymode_HighPerformance = Add(Tb_dashboard_wrappanel_usageinfo_top_energymode_wrappanel, new Button { Content = "High performance" });
            Button_Dashboard_energymode_HighPerformance.Click += Button_Dashboard_energymode_HighPerformance_Click;

            // Brightness
            Monitor_Brightness = Add(Tb_dashboard_grid_usageinfo_top, new StackPanel(), 0, 2);
            txtblock_ComboBox_brightness = Add(Monitor_Brightness, new TextBlock { Text = "Monitor brightness" });
            // Filled in two steps: the Tag-less placeholder through AddItems, then the ten percent
            // items in the loop.
            ComboBox_brightness = Add(Monitor_Brightness, new ComboBox());
            // Index 0 is a placeholder without Tag; the other items carry the percent as Tag.
            AddItems(ComboBox_brightness, "Select brightness");
            // Runs for 10, 20 … 100, adding ten items at indexes 1 to 10. Index i carries Tag i ×
            // 10; for example, index 3 shows "30%" with Tag 30.
            for (int percent = 10; percent <= 100; percent += 10)
                ComboBox_brightness.Items.Add(new ComboBoxItem { Content = $"{percent}%", Tag = percent });
            // Selected before SelectionChanged is attached, so showing the placeholder at start-up
            // does not run ComboBox_brightness_SelectionChanged.
            ComboBox_brightness.SelectedIndex = 0;
            ComboBox_brightness.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            ComboBox_brightness.SelectionChanged += ComboBox_brightness_SelectionChanged;

            // Dark mode
            Dashboard_DarkMode_Stackpanel = Add(Tb_dashboard_grid_usageinfo_top, new StackPanel(), 0, 3);
            Dashboard_DarkMode_stackpanel_label = Add(Dashboard_DarkMode_Stackpanel, new TextBlock { Text = "Windows dark mode" });
            Button_pcsettings_change_darkmode = Add(Dashboard_DarkMode_Stackpanel, new Button());
            Button_pcsettings_change_darkmode.Click += Button_pcsettings_change_darkmode_Click;
            // The button's content is a TextBlock kept in its own field, so its text can change
            // without replacing the content.
            Button_pcsettings_change_darkmode.Content = Button_pcsettings_change_darkmode_text = new TextBlock();

            // Usage log checkbox
            Tb_dashboard_wrappanel_usageinfo_top_rightside = Add(Tb_dashboard_grid_usageinfo_top, new StackPanel(), 0, 4);
            Tb_dashboard_wrappanel_usageinfo_top_checkbox = Add(Tb_dashboard_wrappanel_usageinfo_top_rightside, new StackPanel());
            Tb_dashboard_writeusagelogs_checkbox = Add(Tb_dashboard_wrappanel_usageinfo_top_checkbox, new CheckBox { Content = "Write usage logs" });
            // Setting IsChecked from code later, for example when loading saved settings, raises
            // Checked or Unchecked just as a click does.
            Tb_dashboard_writeusagelogs_checkbox.Checked += Tb_dashboard_writeusagelogs_checkbox_Checked;
            Tb_dashboard_writeusagelogs_checkbox.Unchecked += Tb_dashboard_writeusagelogs_checkbox_Unchecked;
            Tb_dashboard_writeusagelogs_info = Add(Tb_dashboard_wrappanel_usageinfo_top_checkbox, new TextBlock { Text = "Log folder:" });
            textblock_writelogs_text_info_tooltip = Add(Tb_dashboard_wrappanel_usageinfo_top_checkbox, new TextBlock());
            txtblock_dashboard_usageinfo_intervalinfo = Add(Tb_dashboard_wrappanel_usageinfo_top_rightside, new TextBlock { Text = "Refresh interval:" });

            // CPU panel
            Tb_dashboard_border_usage_cpuPanel_grid = Add(Tb_dashboard_wrappannel_all, new Grid());
            Tb_dashboard_border_usage_cpuPanel = Add(Tb_dashboard_border_usage_cpuPanel_grid, new Border());
            Tb_dashboard_border_usage_cpuPanel.Child = wrappanel_usage_cpuPanel = new StackPanel();
            textBlock_usageinfo_cpu_label = Add(wrappanel_usage_cpuPanel, new TextBlock { Text = "CPU" });
            textBlock_usageinfo_cpu_info_label = Add(wrappanel_usage_cpuPanel, new TextBlock { Text = "Usage:" });
            textBlock_usageinfo_cpu_info = Add(wrappanel_usage_cpuPanel, new TextBlock());
            prog_bar_cpu_usage = Add(wrappanel_usage_cpuPanel, new ProgressBar());
            // Fires whenever the bar's rendered size changes, including its first layout and
            // window resizes.
            prog_bar_cpu_usage.SizeChanged += ProgressBar_SizeChanged;
            wrappanel_usageinfo_cpu_name_value = Add(wrappanel_usage_cpuPanel, new TextBlock());
            wrappanel_usageinfo_cpu_socket = Add(wrappanel_usage_cpuPanel, new WrapPanel());
            // Socket and architecture share one WrapPanel, separated by the " | " text, so they
            // move to a second line when the card is narrow.
            wrappanel_usageinfo_cpu_socket_desc = Add(wrappanel_usageinfo_cpu_socket, new TextBlock { Text = "Socket: " });
            wrappanel_usageinfo_cpu_socket_value = Add(wrappanel_usageinfo_cpu_socket, new TextBlock());
            wrappanel_usageinfo_cpu_arch_spacer = Add(wrappanel_usageinfo_cpu_socket, new TextBlock { Text = " | " });
            wrappanel_usageinfo_cpu_arch_desc = Add(wrappanel_usageinfo_cpu_socket, new TextBlock { Text = "Architecture: " });
            wrappanel_usageinfo_cpu_arch_value = Add(wrappanel_usageinfo_cpu_socket, new TextBlock());
            wrappanel_usageinfo_cpu_CPUCores = Add(wrappanel_usage_cpuPanel, new WrapPanel());
            wrappanel_usageinfo_cpu_CPUCores_desc = Add(wrappanel_usageinfo_cpu_CPUCores, new TextBlock { Text = "Cores:" });
            wrappanel_usageinfo_cpu_arch_valsdfsdfue = Add(wrappanel_usageinfo_cpu_CPUCores, new TextBlock { Text = " " });
            wrappanel_usageinfo_cpu_CPUCores_value = Add(wrappanel_usageinfo_cpu_CPUCores, new TextBlock());

            // RAM panel
            Tb_dashboard_border_usage_ram_usage_grid = Add(Tb_dashboard_wrappannel_all, new Grid());
            Tb_dashboard_border_usage_ram_usage = Add(Tb_dashboard_border_usage_ram_usage_grid, new Border());
            Tb_dashboard_border_usage_ram_usage.Child = wrappanel_usage_ram_usage = new StackPanel();
            // Both percentage texts start empty; this builder gives them no text.
            wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_desc = Add(wrappanel_usage_ram_usage, new TextBlock());
            wrappanel_usageinfo_ram_usage_percentage_rounded_formatted_value = Add(wrappanel_usage_ram_usage, new TextBlock());
            prog_bar_ram_usage = Add(wrappanel_usage_ram_usage, new ProgressBar());
            prog_bar_ram_usage.SizeChanged += ProgressBar_SizeChanged;
            // Each value sits in column 1, beside its description.
            wrappanel_usageinfo_ram_formattedusageinfo_ram_avail = Add(wrappanel_usage_ram_usage, new Grid());
            AddColumns(wrappanel_usageinfo_ram_formattedusageinfo_ram_avail, GridLength.Auto, Star);
            // Two-argument Add leaves the description in cell 0,0. Its Auto column fits the
            // description, and the star column gives the value the rest.
            wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_desc = Add(wrappanel_usageinfo_ram_formattedusageinfo_ram_avail, new TextBlock());
            wrappanel_usageinfo_ram_formattedusageinfo_ram_avail_value = Add(wrappanel_usageinfo_ram_formattedusageinfo_ram_avail, new TextBlock(), 0, 1);
            wrappanel_usageinfo_ram_total_formatted = Add(wrappanel_usage_ram_usage, new Grid());
            AddColumns(wrappanel_usageinfo_ram_total_formatted, GridLength.Auto, Star);
            wrappanel_usageinfo_ram_total_formatted_desc = Add(wrappanel_usageinfo_ram_total_formatted, new TextBlock());
            wrappanel_usageinfo_ram_total_formatted_value = Add(wrappanel_usageinfo_ram_total_formatted, new TextBlock(), 0, 1);

            // Disk panel
            Tb_dashboard_border_usage_diskPanel_grid = Add(Tb_dashboard_wrappannel_all, new Grid());
            Tb_dashboard_border_usage_diskPanel = Add(Tb_dashboard_border_usage_diskPanel_grid, new Border());
            Tb_dashboard_border_usage_diskPanel.Child = wrappanel_usage_diskPanel = new WrapPanel();
            // Only this inner panel holds the hint at build time.
            usage_diskPanel = Add(wrappanel_usage_diskPanel, new WrapPanel());
            // The hint sits in the drive panel, so the first disk tick clears it with the panel.
            hinweisTextBlock = Add(usage_diskPanel, new TextBlock());
        }

        /// <summary>
        /// Builds the tools tab with its shortcut cards.
        /// </summary>
        private void BuildToolsTab()
        {
            // Index 1 of tabControl.
            tabControl.Items.Add(Tab_Tools = new TabItem { Name = "Tab_Tools", Header = "Tools" });
            Tab_Tools.Content = wrappanel_shortcuts = new WrapPanel();

            // Tools
            border_shortcuts_tools_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_tools = Add(border_shortcuts_tools_grid, new Border());
            border_shortcuts_tools.Child = wrappanel_shortcuts_tools_content = new WrapPanel();
            wrappanel_shortcuts_tools_text = Add(wrappanel_shortcuts_tools_content, new WrapPanel());
            textblock_shortcuts_tools_text = Add(wrappanel_shortcuts_tools_text, new TextBlock { Text = "Tools" });
            tools_shortcuts_buttons_all = Add(wrappanel_shortcuts_tools_content, new WrapPanel());
            tools_shortcuts_buttons_row1 = Add(tools_shortcuts_buttons_all, new WrapPanel());
            Button_start_cmd = Add(tools_shortcuts_buttons_row1, new Button { Content = "Command Prompt" });
            Button_start_cmd.Click += Button_start_cmd_Click;
            Button_start_ps = Add(tools_shortcuts_buttons_row1, new Button { Content = "PowerShell" });
            Button_start_ps.Click += Button_start_ps_Click;
            tools_shortcuts_buttons_row3 = Add(tools_shortcuts_buttons_all, new WrapPanel());
            Button_start_taskmgr = Add(tools_shortcuts_buttons_row3, new Button { Content = "Task Manager" });
            Button_start_taskmgr.Click += Button_start_taskmgr_Click;
            Button_start_eventvwr = Add(tools_shortcuts_buttons_row3, new Button { Content = "Event Viewer" });
            Button_start_eventvwr.Click += Button_start_eventvwr_Click;

            // System tools
            border_shortcuts_tools_system_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_tools_system = Add(border_shortcuts_tools_system_grid, new Border());
            border_shortcuts_tools_system.Child = wrappanel_shortcuts_tools_system_content = new WrapPanel();
            wrappanel_shortcuts_tools_system_text = Add(wrappanel_shortcuts_tools_system_content, new WrapPanel());
            textblock_shortcuts_tools_system_text = Add(wrappanel_shortcuts_tools_system_text, new TextBlock { Text = "System tools" });
            tools_shortcuts_tools_system_buttons_all = Add(wrappanel_shortcuts_tools_system_content, new WrapPanel());
            tools_shortcuts_system_buttons_row1 = Add(tools_shortcuts_tools_system_buttons_all, new WrapPanel());
            Button_start_dxdiag = Add(tools_shortcuts_system_buttons_row1, new Button { Content = "DirectX Diagnostics" });
            Button_start_dxdiag.Click += Button_start_dxdiag_Click;
            Button_start_msconfig = Add(tools_shortcuts_system_buttons_row1, new Button { Content = "System Configuration" });
            Button_start_msconfig.Click += Button_start_msconfig_Click;
            tools_shortcuts_buttons_row4 = Add(tools_shortcuts_tools_system_buttons_all, new WrapPanel());
            Button_start_services = Add(tools_shortcuts_buttons_row4, new Button { Content = "Services" });
            Button_start_services.Click += Button_start_services_Click;
            Button_start_regedit = Add(tools_shortcuts_buttons_row4, new Button { Content = "Registry Editor" });
            Button_start_regedit.Click += Button_start_regedit_Click;

            // Network
            stackpanel_shortcuts_network_grid = Add(wrappanel_shortcuts, new Grid());
            stackpanel_shortcuts_network = Add(stackpanel_shortcuts_network_grid, new Border());
            stackpanel_shortcuts_network.Child = wrappanel_shortcuts_network_content = new WrapPanel();
            wrappanel_shortcuts_network_text = Add(wrappanel_shortcuts_network_content, new WrapPanel());
            textblock_shortcuts_network_text = Add(wrappanel_shortcuts_network_text, new TextBlock { Text = "Network" });
            stackpanel_shortcuts_network_buttons_all = Add(wrappanel_shortcuts_network_content, new WrapPanel());
            // Info line: a Border holding the ℹ glyph, then the notice text, both placed before
            // the button row.
            shortcuts_network_header_infolabel_icon_row0_leftcolor = Add(stackpanel_shortcuts_network_buttons_all, new Border());
            shortcuts_network_header_infolabel_icon_row0_leftcolor.Child = shortcuts_network_header_infolabel_icon_row0 = new TextBlock { Text = "ℹ" };
            shortcuts_network_header_infolabel_text_row0 = Add(stackpanel_shortcuts_network_buttons_all, new TextBlock { Text = "Renewing the IP configuration briefly interrupts the network connection." });
            stackpanel_shortcuts_network_buttons_row2 = Add(stackpanel_shortcuts_network_buttons_all, new WrapPanel());
            Button_show_ipconfig = Add(stackpanel_shortcuts_network_buttons_row2, new Button { Content = "Show IP configuration" });
            Button_show_ipconfig.Click += Button_show_ipconfig_Click;
            Button_renew_ipconfig = Add(stackpanel_shortcuts_network_buttons_row2, new Button { Content = "Renew IP configuration" });
            Button_renew_ipconfig.Click += Button_renew_ipconfig_Click;

            // User actions
            border_shortcuts_useractions_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_useractions = Add(border_shortcuts_useractions_grid, new Border());
            border_shortcuts_useractions.Child = wrappanel_shortcuts_usersettings = new WrapPanel();
            wrappanel_shortcuts_useractions_text = Add(wrappanel_shortcuts_usersettings, new WrapPanel());
            textblock_shortcuts_useractions_text = Add(wrappanel_shortcuts_useractions_text, new TextBlock { Text = "User actions" });
            stackpanel_shortcuts_useractions_buttons_row1 = Add(wrappanel_shortcuts_usersettings, new WrapPanel());
            Button_shortcuts_useractions_cleartempfiles = Add(stackpanel_shortcuts_useractions_buttons_row1, new Button { Content = "Clear temp files" });
            Button_shortcuts_useractions_cleartempfiles.Click += Button_shortcuts_useractions_cleartempfiles_Click;
            Button_update_cleariconcache = Add(stackpanel_shortcuts_useractions_buttons_row1, new Button { Content = "Clear icon cache" });
            Button_update_cleariconcache.Click += Button_update_cleariconcache_Click;
            stackpanel_shortcuts_useractions_buttons_row2 = Add(wrappanel_shortcuts_usersettings, new WrapPanel());
            Button_pc_control_logoff = Add(stackpanel_shortcuts_useractions_buttons_row2, new Button { Content = "Log off" });
            Button_pc_control_logoff.Click += Button_pc_control_logoff_Click;

            // System actions
            border_shortcuts_systemactions_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_systemactions = Add(border_shortcuts_systemactions_grid, new Border());
            border_shortcuts_systemactions.Child = wrappanel_shortcuts_systemactions_content = new WrapPanel();
            wrappanel_shortcuts_systemactions_text = Add(wrappanel_shortcuts_systemactions_content, new WrapPanel());
            textblock_shortcuts_systemactions_text = Add(wrappanel_shortcuts_systemactions_text, new TextBlock { Text = "System actions" });
            stackpanel_shortcuts_systemactions_buttons_all = Add(wrappanel_shortcuts_systemactions_content, new WrapPanel());
            // First button group of this card. It holds the package-update and Windows-update
            // buttons.
            wrappanel_software_feature_buttons = Add(stackpanel_shortcuts_systemactions_buttons_all, new WrapPanel());
            Button_update_winpackages = Add(wrappanel_software_feature_buttons, new Button { Content = "Update Windows apps" });
            Button_update_winpackages.Click += Button_update_winpackages_Click;
            // Created without content; the content is assigned after Click is attached.
            Button_WinUpdateCheck = Add(wrappanel_software_feature_buttons, new Button());
            Button_WinUpdateCheck.Click += Button_WinUpdateCheck_Click;
            // Content is a TextBlock rather than a string, so it can carry the render transforms
            // set below.
            Button_WinUpdateCheck.Content = LoadingText_Button_WinUpdateCheck = new TextBlock { Text = "Check Windows updates" };
            ScaleTransform_Button_WinUpdateCheck = new System.Windows.Media.ScaleTransform();
            RotateTransformLadeKreis_Button_WinUpdateCheck = new System.Windows.Media.RotateTransform();
            // A TransformGroup applies its children in order, scale first and then rotation.
            // RenderTransform does not affect layout, so the button keeps its size while the text
            // is transformed.
            var winUpdateCheckTransforms = new TransformGroup();
            winUpdateCheckTransforms.Children.Add(ScaleTransform_Button_WinUpdateCheck);
            winUpdateCheckTransforms.Children.Add(RotateTransformLadeKreis_Button_WinUpdateCheck);
            LoadingText_Button_WinUpdateCheck.RenderTransform = winUpdateCheckTransforms;
            stackpanel_shortcuts_systemactions_buttons_row1 = Add(stackpanel_shortcuts_systemactions_buttons_all, new WrapPanel());
            Button_shortcuts_useractions_gpupdate = Add(stackpanel_shortcuts_systemactions_buttons_row1, new Button { Content = "Update group policies" });
            Button_shortcuts_useractions_gpupdate.Click += Button_shortcuts_useractions_gpupdate_Click;
            Button_ShowExecutionPolicy = Add(stackpanel_shortcuts_systemactions_buttons_row1, new Button { Content = "Show execution policies" });
            Button_ShowExecutionPolicy.Click += Button_ShowExecutionPolicy_Click;
            stackpanel_shortcuts_systemactions_buttons_row3 = Add(stackpanel_shortcuts_systemactions_buttons_all, new WrapPanel());
            Button_pc_control_shutdown = Add(stackpanel_shortcuts_systemactions_buttons_row3, new Button { Content = "Shut down" });
            Button_pc_control_shutdown.Click += Button_pc_control_shutdown_Click;
            Button_pc_control_restart = Add(stackpanel_shortcuts_systemactions_buttons_row3, new Button { Content = "Restart PC" });
            Button_pc_control_restart.Click += Button_pc_control_restart_Click;

            // Admin actions
            border_shortcuts_adminactions_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_adminactions = Add(border_shortcuts_adminactions_grid, new Border());
            border_shortcuts_adminactions.Child = wrappanel_shortcuts_adminactions_content = new WrapPanel();
            wrappanel_shortcuts_adminactions_text = Add(wrappanel_shortcuts_adminactions_content, new WrapPanel());
            textblock_shortcuts_adminactions_text = Add(wrappanel_shortcuts_adminactions_text, new TextBlock { Text = "Admin actions" });
            stackpanel_shortcuts_adminactions_buttons_all = Add(wrappanel_shortcuts_adminactions_content, new WrapPanel());
            // Same info-line layout as the network card: a glyph border, then the notice text,
            // then the button row.
            shortcuts_adminactions_header_infolabel_icon_row0_leftcolor = Add(stackpanel_shortcuts_adminactions_buttons_all, new Border());
            shortcuts_adminactions_header_infolabel_icon_row0_leftcolor.Child = shortcuts_adminactions_header_infolabel_icon_row0 = new TextBlock { Text = "ℹ" };
            shortcuts_adminactions_header_infolabel_text_row0 = Add(stackpanel_shortcuts_adminactions_buttons_all, new TextBlock { Text = "These actions need administrator rights." });
            stackpanel_shortcuts_adminactions_buttons_row2 = Add(stackpanel_shortcuts_adminactions_buttons_all, new WrapPanel());
            Button_shortcuts_useractions_create_new_user = Add(stackpanel_shortcuts_adminactions_buttons_row2, new Button { Content = "Local user accounts" });
            Button_shortcuts_useractions_create_new_user.Click += Button_shortcuts_useractions_create_new_user_Click;
            Button_shortcuts_sfc_scannow = Add(stackpanel_shortcuts_adminactions_buttons_row2, new Button { Content = "System file check" });
            Button_shortcuts_sfc_scannow.Click += Button_shortcuts_sfc_scannow_Click;

            // Links to PC settings
            border_shortcuts_pcsettings_grid = Add(wrappanel_shortcuts, new Grid());
            border_shortcuts_pcsettings = Add(border_shortcuts_pcsettings_grid, new Border());
            // Unlike the other cards, this one places its title TextBlock directly in the content
            // WrapPanel, without a title WrapPanel of its own.
            border_shortcuts_pcsettings.Child = stackpanel_shortcuts_pcsettings = new WrapPanel();
            textblock_linkstosettings = Add(stackpanel_shortcuts_pcsettings, new TextBlock { Text = "Windows settings" });
            stackpanel_shortcuts_pcsettings_buttons = Add(stackpanel_shortcuts_pcsettings, new WrapPanel());
            // Four link buttons, each with its own Click handler.
            Button_linktosysteminfo = Add(stackpanel_shortcuts_pcsettings_buttons, new Button { Content = "System info" });
            Button_linktosysteminfo.Click += Button_linktosysteminfo_Click;
            Button_LinkToKnownWifiSettings = Add(stackpanel_shortcuts_pcsettings_buttons, new Button { Content = "Known Wi-Fi networks" });
            Button_LinkToKnownWifiSettings.Click += Button_LinkToKnownWifiSettings_Click;
            Button_LinkToChangeDesktopWallpaperSettings = Add(stackpanel_shortcuts_pcsettings_buttons, new Button { Content = "Desktop background" });
            Button_LinkToChangeDesktopWallpaperSettings.Click += Button_LinkToChangeDesktopWallpaperSettings_Click;
            Button_LinkToChangeNightLightInSettings = Add(stackpanel_shortcuts_pcsettings_buttons, new Button { Content = "Night light" });
            Button_LinkToChangeNightLightInSettings.Click += Button_LinkToChangeNightLightInSettings_Click;
        }

        /// <summary>
        /// Builds the PC info tab with runtime, hardware and ID cards.
        /// </summary>
        private void BuildPcInfoTab()
        {
            // Index 2 of tabControl.
            tabControl.Items.Add(Tab_PC_Info = new TabItem { Name = "Tab_PC_Info", Header = "PC info" });
            // Not kept in a field. The panel, like the card StackPanels below, is reached through
            // Tab_PC_Info.Content.
            var pcInfoPanel = new WrapPanel();
            Tab_PC_Info.Content = pcInfoPanel;

            // Runtime info
            border_pcinfo_runtimeInfo_grid = Add(pcInfoPanel, new Grid());
            border_pcinfo_runtimeInfo = Add(border_pcinfo_runtimeInfo_grid, new Border());
            // Vertical StackPanel in which each label element comes right before its value
            // element.
            var runtimeInfoPanel = new StackPanel();
            border_pcinfo_runtimeInfo.Child = runtimeInfoPanel;
            // Label elements get fixed text. The Content-suffixed TextBoxes and the OS build
            // TextBlock start empty.
            txt_pc_info_OS = Add(runtimeInfoPanel, new TextBox { Text = "Operating system" });
            txt_osNameLabel = Add(runtimeInfoPanel, new TextBox { Text = "OS name:" });
            txt_osNameLabelContent = Add(runtimeInfoPanel, new TextBox());
            txt_osVersionLabel = Add(runtimeInfoPanel, new TextBox { Text = "OS version:" });
            // Value built as a TextBlock, unlike the TextBox values around it.
            txt_osVersionLabelContent_os_build_check = Add(runtimeInfoPanel, new TextBlock());
            txt_Var_dotnetVersioninfo = Add(runtimeInfoPanel, new TextBox { Text = ".NET version:" });
            txt_Var_dotnetVersioninfoContent = Add(runtimeInfoPanel, new TextBox());
            txt_ipadressinfo = Add(runtimeInfoPanel, new TextBox { Text = "IP addresses:" });
            txt_ipadressinfoContent = Add(runtimeInfoPanel, new TextBox());
            txt_hostnameLabel = Add(runtimeInfoPanel, new TextBox { Text = "Host name:" });
            txt_hostnameLabelContent = Add(runtimeInfoPanel, new TextBox());
            txt_usernameLabel = Add(runtimeInfoPanel, new TextBox { Text = "User name:" });
            txt_usernameLabelContent = Add(runtimeInfoPanel, new TextBox());
            txt_pcinfo_darkmodeinfo = Add(runtimeInfoPanel, new TextBox { Text = "Dark mode:" });
            txt_pcinfo_darkmodeinfoContent = Add(runtimeInfoPanel, new TextBox());
            txt_pcinfo_logginginfo = Add(runtimeInfoPanel, new TextBox { Text = "Logging:" });
            txt_pcinfo_logginginfoContent = Add(runtimeInfoPanel, new TextBox());
            // Label built as a TextBlock, while its value right after it is a TextBox.
            txt_osstarttime = Add(runtimeInfoPanel, new TextBlock { Text = "OS start time:" });
            txt_osstarttimeContent = Add(runtimeInfoPanel, new TextBox());
            txt_appstarttime = Add(runtimeInfoPanel, new TextBox { Text = "App start time:" });
            txt_appstarttimeContent = Add(runtimeInfoPanel, new TextBox());
            txt_SystemDirectory = Add(runtimeInfoPanel, new TextBox { Text = "System directory:" });
            txt_SystemDirectoryContent = Add(runtimeInfoPanel, new TextBox());
            txt_CurrentVerzeichnis = Add(runtimeInfoPanel, new TextBox { Text = "Current directory:" });
            txt_CurrentVerzeichnisContent = Add(runtimeInfoPanel, new TextBox());

            // Hardware info
            border_pcinfo_hwInfo_grid = Add(pcInfoPanel, new Grid());
            border_pcinfo_hwInfo = Add(border_pcinfo_hwInfo_grid, new Border());
            var hardwareInfoPanel = new StackPanel();
            border_pcinfo_hwInfo.Child = hardwareInfoPanel;
            txt_pc_info_hardware = Add(hardwareInfoPanel, new TextBox { Text = "Hardware" });
            txt_pc_info_hardware_cpu_name = Add(hardwareInfoPanel, new TextBox { Text = "CPU:" });
            txt_pc_info_hardware_cpu_nameContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_cpu_architecture = Add(hardwareInfoPanel, new TextBox { Text = "CPU architecture:" });
            txt_pc_info_hardware_cpu_architectureContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_cpu_socket = Add(hardwareInfoPanel, new TextBox { Text = "CPU socket:" });
            txt_pc_info_hardware_cpu_socketContent = Add(hardwareInfoPanel, new TextBox());
            txt_cpuCoreLabel = Add(hardwareInfoPanel, new TextBox { Text = "CPU cores:" });
            txt_cpuCoreLabelContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_ram = Add(hardwareInfoPanel, new TextBox { Text = "RAM:" });
            txt_pc_info_hardware_ramContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_baseboard_name = Add(hardwareInfoPanel, new TextBox { Text = "Mainboard:" });
            txt_pc_info_hardware_baseboard_nameContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_baseboard_bios = Add(hardwareInfoPanel, new TextBox { Text = "BIOS/UEFI:" });
            txt_pc_info_hardware_baseboard_biosContent = Add(hardwareInfoPanel, new TextBox());
            txt_pc_info_hardware_gpu_name = Add(hardwareInfoPanel, new TextBox { Text = "Graphics card:" });
            txt_pc_info_hardware_gpu_nameContent = Add(hardwareInfoPanel, new TextBox());
            txtDisplayRes = Add(hardwareInfoPanel, new TextBox { Text = "Displays:" });
            txtDisplayResContent = Add(hardwareInfoPanel, new TextBox());

            // Hardware IDs
            tb_pcinfo_border_ids_grid = Add(pcInfoPanel, new Grid());
            tb_pcinfo_border_ids = Add(tb_pcinfo_border_ids_grid, new Border());
            var hardwareIdsPanel = new StackPanel();
            tb_pcinfo_border_ids.Child = hardwareIdsPanel;
            txt_pc_info_hardwareIDs_info = Add(hardwareIdsPanel, new TextBox { Text = "Hardware IDs" });
            txt_hardwareId = Add(hardwareIdsPanel, new TextBox { Text = "Hardware ID:" });
            txt_hardwareIdContent = Add(hardwareIdsPanel, new TextBox());
            txtProcessorId = Add(hardwareIdsPanel, new TextBox { Text = "Processor ID:" });
            txtProcessorIdContent = Add(hardwareIdsPanel, new TextBox());
            txtHardDriveId = Add(hardwareIdsPanel, new TextBox { Text = "Hard drive ID:" });
            txtHardDriveIdContent = Add(hardwareIdsPanel, new TextBox());
            txtMotherboardId = Add(hardwareIdsPanel, new TextBox { Text = "Motherboard ID:" });
            txtMotherboardIdContent = Add(hardwareIdsPanel, new TextBox());
        }

        /// <summary>
        /// Builds the monitoring tab.
        /// </summary>
        private void BuildMonitoringTab()
        {
            // Index 3 of tabControl.
            tabControl.Items.Add(Tab_Monitoring = new TabItem { Name = "Tab_Monitoring", Header = "Monitoring" });
            Tab_Monitoring.Content = wrappannel_monitoring_allcontent = new WrapPanel();
            wrappannel_monitoring_allcontent_border_grid = Add(wrappannel_monitoring_allcontent, new Grid());
            wrappannel_monitoring_allcontent_border = Add(wrappannel_monitoring_allcontent_border_grid, new Border());
            var monitoringPanel = new StackPanel();
            wrappannel_monitoring_allcontent_border.Child = monitoringPanel;
            label_monitoring = Add(monitoringPanel, new Label { Content = "Server monitoring" });
            // Supported-OS notice: a horizontal stack of a border holding the icon, then the
            // notice text. Icon and text start empty.
            servermonitoring_textblock_supported_os_border = Add(monitoringPanel, new Border());
            var supportedOsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            servermonitoring_textblock_supported_os_border.Child = supportedOsPanel;
            servermonitoring_textblock_supported_os_leftcolor = Add(supportedOsPanel, new Border());
            servermonitoring_textblock_supported_os_leftcolor.Child = servermonitoring_textblock_supported_os_icon = new TextBlock();
            servermonitoring_textblock_supported_os = Add(supportedOsPanel, new TextBlock());
            tb_monitoring_label_startmonitoring = Add(monitoringPanel, new TextBlock { Text = "Start monitoring" });
            Button_start_monitoring = Add(monitoringPanel, new Button { Content = "Start" });
            Button_start_monitoring.Click += Button_start_monitoring_Click;
            tb_monitoring_label_openlogs = Add(monitoringPanel, new TextBlock { Text = "Open logs" });
            ComboBox_logs = Add(monitoringPanel, new ComboBox());
            // The order matches the switch in ComboBox_logs_run_Click.
            AddItems(ComboBox_logs, "Select log", "Usage log", "WDS log", "FTP log");
            // Index 0 is the "Select log" entry, so the box starts with no real log chosen.
            ComboBox_logs.SelectedIndex = 0;
            ComboBox_logs.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            stackpanel_monitoring_openlogspanel_buttons = Add(monitoringPanel, new WrapPanel());
            // The open action lives on this button. The log box has no SelectionChanged handler,
            // so picking a log does nothing until the button is clicked.
            ComboBox_logs_run = Add(stackpanel_monitoring_openlogspanel_buttons, new Button { Content = "Open" });
            ComboBox_logs_run.Click += ComboBox_logs_run_Click;
        }

        /// <summary>
        /// Builds the two-pane file manager tab.
        /// </summary>
        private void BuildFileManagerTab()
        {
            // Index 4 of tabControl.
            tabControl.Items.Add(Tab_AdmiFile = new TabItem { Name = "Tab_AdmiFile", Header = "AdmiFile" });
            // KeyDown bubbles from the focused element, so this handler gets only keys that the
            // path boxes and data grids leave unhandled. The grids' PreviewKeyDown handlers see
            // keys first.
            Tab_AdmiFile.KeyDown += AdmiFile_KeyDown;
            // The tab's content is a Grid whose only child is the Border, and the Border hosts the
            // three-column layout grid.
            Tab_AdmiFile.Content = Tb_dashboard_wrappannel_FileManger_grid = new Grid();
            Tb_dashboard_wrappannel_FileManger = Add(Tb_dashboard_wrappannel_FileManger_grid, new Border());
            // Fires after each layout pass that changes the border's size, including the first
            // one.
            Tb_dashboard_wrappannel_FileManger.SizeChanged += Tb_dashboard_wrappannel_FileManger_SizeChanged;
            Tb_dashboard_wrappannel_FileManger.Child = Tb_AdmiFile_header_grid = new Grid();
            // Columns: left pane, action buttons, right pane. Rows 0-2 hold the header lines, rows
            // 3-7 one pane control each, and the star-sized row 8 the two file grids.
            AddColumns(Tb_AdmiFile_header_grid, Star, GridLength.Auto, Star);
            AddAutoRows(Tb_AdmiFile_header_grid, 8);
            Tb_AdmiFile_header_grid.RowDefinitions.Add(new RowDefinition());
            // Rows 0 to 2 span all three columns: module icon panel, warning text and key list.
            Tb_dashboard_wrappannel_FileManger_module_icon = Add(Tb_AdmiFile_header_grid, new WrapPanel(), 0, 0, 3);
            Tb_dashboard_wrappannel_FileManger_warning_text = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "Beta feature: file operations take effect immediately." }, 1, 0, 3);
            Tb_dashboard_wrappannel_FileManger_warning_text_keybinding = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "F3 View | F5 Copy | F6 Move | F8/Del Delete | F2 Rename" }, 2, 0, 3);

            // Left side
            LeftDriveBox_label = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "Drive:" }, 3, 0);
            LeftPathBox_label = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "Path:" }, 5, 0);
            LeftDriveComboBox = Add(Tb_AdmiFile_header_grid, new ComboBox(), 4, 0);
            LeftDriveComboBox.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            LeftDriveComboBox.SelectionChanged += LeftDriveComboBox_SelectionChanged;
            LeftPathBox = Add(Tb_AdmiFile_header_grid, new TextBox(), 6, 0);
            // Both path boxes share PathBox_KeyDown, which can tell them apart only through its
            // sender.
            LeftPathBox.KeyDown += PathBox_KeyDown;
            AdmiFile_button_leftpath_up = Add(Tb_AdmiFile_header_grid, new Button { Content = "Up" }, 7, 0);
            AdmiFile_button_leftpath_up.Click += AdmiFile_button_leftpath_up_Click;
            // Read-only: the grid would otherwise take F2 (cell edit) and Del (row removal) itself,
            // and an edited cell would be written to the file on disk.
            LeftFileDataGrid = Add(Tb_AdmiFile_header_grid, new DataGrid { Name = "LeftFileDataGrid", IsReadOnly = true }, 8, 0);
            // GotFocus is a bubbling routed event, so it also fires when a cell or row inside the
            // grid takes focus, not only the grid itself.
            LeftFileDataGrid.GotFocus += LeftFileDataGrid_GotFocus;
            // Tunnels before the grid's own handling and fires for a double click anywhere in the
            // grid, header and scroll bar included.
            LeftFileDataGrid.PreviewMouseDoubleClick += FileDataGrid_PreviewMouseDoubleClick;
            LeftFileDataGrid.PreviewKeyDown += FileDataGrid_PreviewKeyDown;

            // Action buttons
            CopyButton = Add(Tb_AdmiFile_header_grid, new Button { Content = "Copy" }, 3, 1);
            CopyButton.Click += CopyButton_Click;
            MoveButton = Add(Tb_AdmiFile_header_grid, new Button { Content = "Move" }, 4, 1);
            MoveButton.Click += MoveButton_Click;
            FileDeleteButton = Add(Tb_AdmiFile_header_grid, new Button { Content = "Delete" }, 5, 1);
            FileDeleteButton.Click += DeleteButton_Click;
            FileRenameButton = Add(Tb_AdmiFile_header_grid, new Button { Content = "Rename" }, 6, 1);
            FileRenameButton.Click += RenameButton_Click;

            // Right side
            RightDriveBox_label = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "Drive:" }, 3, 2);
            RightPathBox_label = Add(Tb_AdmiFile_header_grid, new TextBlock { Text = "Path:" }, 5, 2);
            RightDriveComboBox = Add(Tb_AdmiFile_header_grid, new ComboBox(), 4, 2);
            RightDriveComboBox.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            RightDriveComboBox.SelectionChanged += RightDriveComboBox_SelectionChanged;
            RightPathBox = Add(Tb_AdmiFile_header_grid, new TextBox(), 6, 2);
            RightPathBox.KeyDown += PathBox_KeyDown;
            AdmiFile_button_rightpath_up = Add(Tb_AdmiFile_header_grid, new Button { Content = "Up" }, 7, 2);
            AdmiFile_button_rightpath_up.Click += AdmiFile_button_rightpath_up_Click;
            // Mirror of the left grid in column 2, with the same read-only setting and the shared
            // double-click and key handlers.
            RightFileDataGrid = Add(Tb_AdmiFile_header_grid, new DataGrid { IsReadOnly = true }, 8, 2);
            RightFileDataGrid.GotFocus += RightFileDataGrid_GotFocus;
            RightFileDataGrid.PreviewMouseDoubleClick += FileDataGrid_PreviewMouseDoubleClick;
            RightFileDataGrid.PreviewKeyDown += FileDataGrid_PreviewKeyDown;
        }

        /// <summary>
        /// Builds the software deployment tab.
        /// </summary>
        private void BuildAppDeployTab()
        {
            // Index 5 of tabControl. The tab's WrapPanel holds two cards, the main card and the
            // install-status card.
            tabControl.Items.Add(Tab_AppDeploy = new TabItem { Name = "Tab_AppDeploy", Header = "Software" });
            var appDeployPanel = new WrapPanel();
            Tab_AppDeploy.Content = appDeployPanel;

            KRB_AppDeploy_Main_Border_grid = Add(appDeployPanel, new Grid());
            KRB_AppDeploy_Main_Border = Add(KRB_AppDeploy_Main_Border_grid, new Border());
            var mainPanel = new StackPanel();
            KRB_AppDeploy_Main_Border.Child = mainPanel;
            label_software = Add(mainPanel, new Label { Content = "Software installation" });
            // Info line of the main card: a Border holding the ℹ glyph, followed by the
            // architecture and package-language texts.
            AppDeploy_header_infolabel_icon_row0_leftcolor = Add(mainPanel, new Border());
            AppDeploy_header_infolabel_icon_row0_leftcolor.Child = AppDeploy_header_infolabel_icon = new TextBlock { Text = "ℹ" };
            // Starts empty; only the package-language line below gets fixed text here.
            AppDeploy_header_infolabel_systemarch_text = Add(mainPanel, new TextBlock());
            AppDeploy_header_infolabel_packagelanguage_text = Add(mainPanel, new TextBlock { Text = "LibreOffice is installed with the German help pack." });
            // Created without items and without a SelectionChanged handler, so choosing a package
            // starts nothing until the run button is clicked.
            ComboBox_installapps = Add(mainPanel, new ComboBox());
            ComboBox_installapps.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            Button_ComboBox_installapps_run = Add(mainPanel, new Button());
            Button_ComboBox_installapps_run.Click += Button_ComboBox_installapps_run_Click;
            // Button content is a horizontal stack, icon first and then the text.
            var runButtonContent = new StackPanel { Orientation = Orientation.Horizontal };
            Button_ComboBox_installapps_run.Content = runButtonContent;
            Button_ComboBox_installapps_run_icon = Add(runButtonContent, new TextBlock { Text = "📥" });
            ScaleTransformAppDeploy = new System.Windows.Media.ScaleTransform();
            RotateTransformLadeKreisAppDeploy = new System.Windows.Media.RotateTransform();
            // Scale then rotate, applied to the icon only, so the text beside it stays still while
            // the icon moves.
            var appDeployTransforms = new TransformGroup();
            appDeployTransforms.Children.Add(ScaleTransformAppDeploy);
            appDeployTransforms.Children.Add(RotateTransformLadeKreisAppDeploy);
            Button_ComboBox_installapps_run_icon.RenderTransform = appDeployTransforms;
            Button_ComboBox_installapps_run_text = Add(runButtonContent, new TextBlock { Text = "Start installation" });
            textblock_appdeploy_downloadstatus = Add(mainPanel, new TextBlock { Text = "Download status" });
            KRB_AppDeploy_downloadstatus_progressBar = Add(mainPanel, new ProgressBar());
            // Shares ProgressBar_SizeChanged with the CPU, RAM and loading bars.
            KRB_AppDeploy_downloadstatus_progressBar.SizeChanged += ProgressBar_SizeChanged;

            // Install status
            KRB_AppDeploy_InstallStatus_Border_grid = Add(appDeployPanel, new Grid());
            KRB_AppDeploy_InstallStatus_Border = Add(KRB_AppDeploy_InstallStatus_Border_grid, new Border());
            var installStatusPanel = new StackPanel();
            KRB_AppDeploy_InstallStatus_Border.Child = installStatusPanel;
            textblock_appdeploy_installstatus = Add(installStatusPanel, new TextBlock { Text = "Installation log" });
            logTextBox = Add(installStatusPanel, new TextBox());
        }

        /// <summary>
        /// Builds the directory control tab.
        /// </summary>
        private void BuildAdControlTab()
        {
            // Index 6 of tabControl.
            tabControl.Items.Add(Tab_AD_Control = new TabItem { Name = "Tab_AD_Control", Header = "AD Control" });
            Tab_AD_Control.Content = stackpanel_adcontrol_allcontent = new WrapPanel();
            stackpanel_adcontrol_new_grid = Add(stackpanel_adcontrol_allcontent, new Grid());
            stackpanel_adcontrol_new = Add(stackpanel_adcontrol_new_grid, new Border());
            var adControlPanel = new StackPanel();
            stackpanel_adcontrol_new.Child = adControlPanel;
            label_adcontrol = Add(adControlPanel, new Label { Content = "Active Directory control" });
            // Same supported-OS notice layout as on the monitoring tab: a glyph border and a text,
            // both empty at build time.
            stackpanel_adcontrol_new_textblock_supported_os_border = Add(adControlPanel, new Border());
            var supportedOsPanel = new StackPanel { Orientation = Orientation.Horizontal };
            stackpanel_adcontrol_new_textblock_supported_os_border.Child = supportedOsPanel;
            stackpanel_adcontrol_new_textblock_supported_os_leftcolor = Add(supportedOsPanel, new Border());
            stackpanel_adcontrol_new_textblock_supported_os_leftcolor.Child = stackpanel_adcontrol_new_textblock_supported_os_icon = new TextBlock();
            stackpanel_adcontrol_new_textblock_supported_os = Add(supportedOsPanel, new TextBlock());

            // User functions
            tb_adcontrol_label_userfunctions = Add(adControlPanel, new TextBlock { Text = "User functions" });
            stackpanel_adcontrol_new_buttons_userfunctions = Add(adControlPanel, new WrapPanel());
            Button_createaduser = Add(stackpanel_adcontrol_new_buttons_userfunctions, new Button { Content = "Create user" });
            Button_createaduser.Click += Button_createaduser_Click;
            Button_adcontrol_user_delete = Add(stackpanel_adcontrol_new_buttons_userfunctions, new Button { Content = "Delete user" });
            Button_adcontrol_user_delete.Click += Button_adcontrol_user_delete_Click;
            Button_adcontrol_user_unlock = Add(stackpanel_adcontrol_new_buttons_userfunctions, new Button { Content = "Unlock user" });
            Button_adcontrol_user_unlock.Click += Button_adcontrol_user_unlock_Click;
            Button_adcontrol_user_pwdreset = Add(stackpanel_adcontrol_new_buttons_userfunctions, new Button { Content = "Reset password" });
            Button_adcontrol_user_pwdreset.Click += Button_adcontrol_user_pwdreset_Click;

            // System functions
            tb_adcontrol_label_systemfunctions = Add(adControlPanel, new TextBlock { Text = "System functions" });
            stackpanel_adcontrol_new_buttons_systemfunctions = Add(adControlPanel, new WrapPanel());
            Button_adcontrol_pxe_activation = Add(stackpanel_adcontrol_new_buttons_systemfunctions, new Button { Content = "PXE activation" });
            Button_adcontrol_pxe_activation.Click += Button_adcontrol_pxe_activation_Click;
            Button_adcontrol_remoteshutdown = Add(stackpanel_adcontrol_new_buttons_systemfunctions, new Button { Content = "Remote shutdown" });
            Button_adcontrol_remoteshutdown.Click += Button_adcontrol_remoteshutdown_Click;
        }

        /// <summary>
        /// Builds the automations tab.
        /// </summary>
        private void BuildAutomationsTab()
        {
            // Index 7 of tabControl.
            tabControl.Items.Add(Tab_Automations = new TabItem { Name = "Tab_Automations", Header = "Automations" });
            Tab_Automations.Content = stackpanel_automations_allcontent = new WrapPanel();
            stackpanel_automations_allcontent_border_grid = Add(stackpanel_automations_allcontent, new Grid());
            stackpanel_automations_allcontent_border = Add(stackpanel_automations_allcontent_border_grid, new Border());
            // All controls of this tab go into one vertical StackPanel in the order added. Each
            // automation therefore reads icon, label, description, inputs and then its checkbox,
            // top to bottom.
            var automationsPanel = new StackPanel();
            stackpanel_automations_allcontent_border.Child = automationsPanel;
            label_automations = Add(automationsPanel, new Label { Content = "Automations" });
            Tb_automations_content_header_infotext = Add(automationsPanel, new TextBlock { Text = "These tasks run automatically while the app is open." });
            Tb_automations_content_label = Add(automationsPanel, new TextBlock { Text = "Available automations" });

            // Write log files
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_icon = Add(automationsPanel, new TextBlock { Text = "📝" });
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_label = Add(automationsPanel, new TextBlock { Text = "Write usage logs" });
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_desc = Add(automationsPanel, new TextBlock { Text = "Saves CPU, RAM and drive usage to CSV files in the log folder." });
            // Separate from the dashboard usage-log checkbox, with its own Checked and Unchecked
            // handlers; this builder does not link the two.
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox = Add(automationsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.Checked += Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox_Checked;
            Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox.Unchecked += Tb_settings_content_Dashboard_localsystemstate_writelogfiles_checkbox_Unchecked;

            // Automatic app update check
            Tb_settings_content_autoappupdate_icon = Add(automationsPanel, new TextBlock { Text = "🔄" });
            Tb_settings_content_autoappupdate_label = Add(automationsPanel, new TextBlock { Text = "Automatic update check" });
            Tb_settings_content_autoappupdate_desc = Add(automationsPanel, new TextBlock { Text = "Checks regularly for a new program version." });
            Tb_settings_content_autoappupdate_checkbox = Add(automationsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_autoappupdate_checkbox.Checked += Tb_settings_content_autoappupdate_checkbox_Checked;
            Tb_settings_content_autoappupdate_checkbox.Unchecked += Tb_settings_content_autoappupdate_checkbox_Unchecked;

            // Automatic dark mode
            Tb_settings_content_AutoSwitchDarkMode_icon = Add(automationsPanel, new TextBlock { Text = "🌓" });
            Tb_settings_content_AutoSwitchDarkMode_label = Add(automationsPanel, new TextBlock { Text = "Automatic dark mode" });
            Tb_settings_content_AutoSwitchDarkMode_desc = Add(automationsPanel, new TextBlock { Text = "Switches Windows to dark mode between the start and end time (HH:mm)." });
            // Start and end boxes start empty. The save button after them, not the checkbox, has
            // the Click handler that goes with these inputs.
            Tb_settings_content_AutoSwitchDarkMode_inputStartTime = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSwitchDarkMode_spacer = Add(automationsPanel, new TextBlock { Text = "to" });
            Tb_settings_content_AutoSwitchDarkMode_inputEndTime = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSwitchDarkMode_input_savebutton = Add(automationsPanel, new Button { Content = "Save" });
            Tb_settings_content_AutoSwitchDarkMode_input_savebutton.Click += Tb_settings_content_AutoSwitchDarkMode_input_savebutton_Click;
            // The enable switch comes after the save button. Checking it and saving the times are
            // separate events.
            Tb_settings_content_AutoSwitchDarkMode_checkbox = Add(automationsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_AutoSwitchDarkMode_checkbox.Checked += Tb_settings_content_AutoSwitchDarkMode_checkbox_Checked;
            Tb_settings_content_AutoSwitchDarkMode_checkbox.Unchecked += Tb_settings_content_AutoSwitchDarkMode_checkbox_Unchecked;

            // Automatic display brightness
            Tb_settings_content_AutoSetDisplayBrightness_icon = Add(automationsPanel, new TextBlock { Text = "🔆" });
            Tb_settings_content_AutoSetDisplayBrightness_label = Add(automationsPanel, new TextBlock { Text = "Automatic display brightness" });
            Tb_settings_content_AutoSetDisplayBrightness_desc = Add(automationsPanel, new TextBlock { Text = "Dims the monitors between the start and end time (HH:mm), normal brightness otherwise." });
            Tb_settings_content_AutoSetDisplayBrightness_inputStartTime = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSetDisplayBrightness_spacer = Add(automationsPanel, new TextBlock { Text = "to" });
            Tb_settings_content_AutoSetDisplayBrightness_inputEndTime = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSetDisplayBrightness_spacer2 = Add(automationsPanel, new TextBlock { Text = "Normal brightness:" });
            // Normal level input. The % label follows as a separate TextBlock, so the box holds
            // only the number text.
            Tb_settings_content_AutoSetDisplayBrightness_inputDisplayNormalBrightnessLevel = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSetDisplayBrightness_percent1 = Add(automationsPanel, new TextBlock { Text = "%" });
            // Empty TextBlock between the normal-level group and the dimmed-level group.
            Tb_settings_content_AutoSetDisplayBrightness_spacer4 = Add(automationsPanel, new TextBlock());
            Tb_settings_content_AutoSetDisplayBrightness_spacer3 = Add(automationsPanel, new TextBlock { Text = "Dimmed brightness:" });
            Tb_settings_content_AutoSetDisplayBrightness_inputDisplayDimmingLevel = Add(automationsPanel, new TextBox());
            Tb_settings_content_AutoSetDisplayBrightness_percent2 = Add(automationsPanel, new TextBlock { Text = "%" });
            Tb_settings_content_AutoSetDisplayBrightness_input_savebutton = Add(automationsPanel, new Button { Content = "Save" });
            Tb_settings_content_AutoSetDisplayBrightness_input_savebutton.Click += Tb_settings_content_AutoSetDisplayBrightness_input_savebutton_Click;
            Tb_settings_content_AutoSetDisplayBrightness_checkbox = Add(automationsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_AutoSetDisplayBrightness_checkbox.Checked += Tb_settings_content_AutoSetDisplayBrightness_checkbox_Checked;
            Tb_settings_content_AutoSetDisplayBrightness_checkbox.Unchecked += Tb_settings_content_AutoSetDisplayBrightness_checkbox_Unchecked;
        }

        /// <summary>
        /// Builds the beta features tab.
        /// </summary>
        private void BuildBetaFeaturesTab()
        {
            // Index 8 of tabControl.
            tabControl.Items.Add(Tab_Beta_features = new TabItem { Name = "Tab_Beta_features", Header = "Beta features" });
            Tab_Beta_features.Content = stackpanel_betafeatures_allcontent = new WrapPanel();
            stackpanel_betafeatures_allcontent_grid = Add(stackpanel_betafeatures_allcontent, new Grid());
            stackpanel_betafeatures_allcontent_border = Add(stackpanel_betafeatures_allcontent_grid, new Border());
            // Here the border's child is a WrapPanel, so label, texts and button flow side by side
            // and wrap, unlike the StackPanel cards of most other tabs.
            stackpanel_betafeatures_allcontent_border.Child = wrappanel_betafeatures = new WrapPanel();
            label_betafeatures = Add(wrappanel_betafeatures, new Label { Content = "Beta features" });
            wrappanel_betafeatures_desc_text = Add(wrappanel_betafeatures, new TextBlock { Text = "Features that are still being tested." });
            Betafeatures_header_infolabel_icon_row0_leftcolor = Add(wrappanel_betafeatures, new Border());
            Betafeatures_header_infolabel_icon_row0_leftcolor.Child = Betafeatures_header_infolabel_icon_row0 = new TextBlock { Text = "⚠" };
            Betafeatures_header_infolabel_icon_row0_text_headline = Add(wrappanel_betafeatures, new TextBlock { Text = "Beta features may not work reliably." });
            Betafeatures_header_infolabel_icon_row0_text_subtext = Add(wrappanel_betafeatures, new TextBlock { Text = "Use them at your own risk." });
            tb_betafeatures_new_features_label = Add(wrappanel_betafeatures, new TextBlock { Text = "New features" });
            // The single feature button of this tab, with its own Click handler.
            Button_pc_control_restart_into_uefi = Add(wrappanel_betafeatures, new Button { Content = "Restart into UEFI" });
            Button_pc_control_restart_into_uefi.Click += Button_pc_control_restart_into_uefi_Click;
            tb_betafeatures_activated_features_label = Add(wrappanel_betafeatures, new TextBlock { Text = "Activated features" });
            // Starts empty, as the last element of the card.
            tb_betafeatures_activated_features_content = Add(wrappanel_betafeatures, new TextBlock());
        }

        /// <summary>
        /// Builds the developer tab.
        /// </summary>
        private void BuildDevTab()
        {
            // Index 9 of tabControl. Collapsed and disabled at build time, so its header is hidden
            // and it cannot be selected by the user, while Settings and Help keep indexes 10 and
            // 11.
            tabControl.Items.Add(Tab_Dev_page = new TabItem { Name = "Tab_Dev_page", Header = "Developer", Visibility = Visibility.Collapsed, IsEnabled = false });
            Tab_Dev_page.Content = stackpanel_devtab_allcontent = new WrapPanel();
            stackpanel_devtab_allcontent_grid = Add(stackpanel_devtab_allcontent, new Grid());
            stackpanel_devtab_allcontent_border = Add(stackpanel_devtab_allcontent_grid, new Border());
            var devPanel = new StackPanel();
            stackpanel_devtab_allcontent_border.Child = devPanel;
            label_devpage = Add(devPanel, new Label { Content = "Developer page" });
            DevTab_header_infolabel_icon_row0_leftcolor = Add(devPanel, new Border());
            DevTab_header_infolabel_icon_row0_leftcolor.Child = DevTab_header_infolabel_icon_row0 = new TextBlock { Text = "⚠" };
            DevTab_header_infolabel_icon_row0_text_headline = Add(devPanel, new TextBlock { Text = "Only shown in development builds." });

            // Exception buttons
            tb_devpage_label_ExceptionButtons = Add(devPanel, new TextBlock { Text = "Exceptions" });
            // Eight exception buttons in a vertical stack, each with its own Click handler.
            Button_devpage_CauseGeneralException = Add(devPanel, new Button { Content = "General exception" });
            Button_devpage_CauseGeneralException.Click += Button_devpage_CauseGeneralException_Click;
            Button_devpage_CauseNullReferenceException = Add(devPanel, new Button { Content = "NullReferenceException" });
            Button_devpage_CauseNullReferenceException.Click += Button_devpage_CauseNullReferenceException_Click;
            Button_devpage_CauseDivideByZeroException = Add(devPanel, new Button { Content = "DivideByZeroException" });
            Button_devpage_CauseDivideByZeroException.Click += Button_devpage_CauseDivideByZeroException_Click;
            Button_devpage_CauseArgumentException = Add(devPanel, new Button { Content = "ArgumentException" });
            Button_devpage_CauseArgumentException.Click += Button_devpage_CauseArgumentException_Click;
            Button_devpage_CauseFileNotFoundException = Add(devPanel, new Button { Content = "FileNotFoundException" });
            Button_devpage_CauseFileNotFoundException.Click += Button_devpage_CauseFileNotFoundException_Click;
            Button_devpage_CauseIndexOutOfRangeException = Add(devPanel, new Button { Content = "IndexOutOfRangeException" });
            Button_devpage_CauseIndexOutOfRangeException.Click += Button_devpage_CauseIndexOutOfRangeException_Click;
            Button_devpage_CauseKeyNotFoundException = Add(devPanel, new Button { Content = "KeyNotFoundException" });
            Button_devpage_CauseKeyNotFoundException.Click += Button_devpage_CauseKeyNotFoundException_Click;
            Button_devpage_CauseFormatException = Add(devPanel, new Button { Content = "FormatException" });
            Button_devpage_CauseFormatException.Click += Button_devpage_CauseFormatException_Click;

            // Message boxes and progress windows
            tb_betafeatures_newshortcuts_label = Add(devPanel, new TextBlock { Text = "Message boxes and progress windows" });
            // Three message-box and progress-window buttons, each with its own Click handler.
            Button_ShowCustomMessageBox = Add(devPanel, new Button { Content = "Custom message boxes" });
            Button_ShowCustomMessageBox.Click += Button_ShowCustomMessageBox_Click;
            Button_ShowDefaultMessageBox = Add(devPanel, new Button { Content = "Standard message boxes" });
            Button_ShowDefaultMessageBox.Click += Button_ShowDefaultMessageBox_Click;
            Button_ShowExampleProgressWindows = Add(devPanel, new Button { Content = "Example progress windows" });
            Button_ShowExampleProgressWindows.Click += Button_ShowExampleProgressWindows_Click;
            StartButton = Add(devPanel, new Button());
            StartButton.Click += StartButton_Click;
            // Content is a TextBlock with the ⭮ glyph. The two transforms created next act on this
            // glyph only.
            StartButton.Content = LoadingText = new TextBlock { Text = "⭮" };
            ScaleTransform = new System.Windows.Media.ScaleTransform();
            RotateTransformLadeKreis = new System.Windows.Media.RotateTransform();
            var loadingTransforms = new TransformGroup();
            loadingTransforms.Children.Add(ScaleTransform);
            loadingTransforms.Children.Add(RotateTransformLadeKreis);
            LoadingText.RenderTransform = loadingTransforms;
            // Kept in no field; only the panel and the Click handler hold it.
            var startLoadingButton = Add(devPanel, new Button { Content = "Start loading" });
            startLoadingButton.Click += StartLoading_Click;
            // Collapsed at first. IsIndeterminate makes the bar run its moving animation without
            // any Value, once it is made visible.
            LoadingProgressBar = Add(devPanel, new ProgressBar { Visibility = Visibility.Collapsed, IsIndeterminate = true });
            LoadingProgressBar.SizeChanged += ProgressBar_SizeChanged;

            // Test notifications
            tb_betafeatures_testnotifications_label = Add(devPanel, new TextBlock { Text = "Test notifications" });
            // Two test-notification buttons, one for a single notification and one for the batch.
            Button_sendTestNotification = Add(devPanel, new Button { Content = "Send test notification" });
            Button_sendTestNotification.Click += Button_sendTestNotification_Click;
            Button_border_bottom_send500TestNotification = Add(devPanel, new Button { Content = "Send 500 test notifications" });
            Button_border_bottom_send500TestNotification.Click += Button_border_bottom_send500TestNotification_Click;

            // License actions
            tb_devpage_label_license_actions = Add(devPanel, new TextBlock { Text = "License" });
            // Last button of the developer tab, under the license heading.
            Button_devpage_EncryptLicenseFile = Add(devPanel, new Button { Content = "Encrypt license file" });
            Button_devpage_EncryptLicenseFile.Click += Button_devpage_EncryptLicenseFile_Click;
        }

        /// <summary>
        /// Builds the settings tab.
        /// </summary>
        private void BuildSettingsTab()
        {
            // Index 10 of tabControl.
            tabControl.Items.Add(Tab_Settings = new TabItem { Name = "Tab_Settings", Header = "Settings" });
            Tab_Settings.Content = stackpanel_settings_allcontent = new WrapPanel();
            stackpanel_settings_allcontent_grid = Add(stackpanel_settings_allcontent, new Grid());
            stackpanel_settings_allcontent_border = Add(stackpanel_settings_allcontent_grid, new Border());
            var settingsPanel = new StackPanel();
            stackpanel_settings_allcontent_border.Child = settingsPanel;
            label_settings = Add(settingsPanel, new Label { Content = "Settings" });
            Tb_settings_content_header_infotext = Add(settingsPanel, new TextBlock { Text = "Settings are saved automatically to:" });
            // Empty at build time. It follows the header text that ends with a colon.
            textblock_settings_settingsfilepathtext_info_tooltip = Add(settingsPanel, new TextBlock());

            // App language
            Tb_settings_content_applanguage_icon = Add(settingsPanel, new TextBlock { Text = "🔤" });
            Tb_settings_content_applanguage_label = Add(settingsPanel, new TextBlock { Text = "Language" });
            Tb_settings_content_applanguage_desc = Add(settingsPanel, new TextBlock { Text = "Language of the app. Takes full effect after a restart." });
            // Collapsed until code shows it. TextBlock has no Click event, so MouseLeftButtonUp on
            // the inner text serves as the click.
            RestartBorder = Add(settingsPanel, new Border { Visibility = Visibility.Collapsed });
            var restartText = new TextBlock { Text = "Restart now to apply the language" };
            restartText.MouseLeftButtonUp += RestartText_MouseLeftButtonUp;
            RestartBorder.Child = restartText;
            // One item, English, with Tag "en". No SelectedIndex is set here, so the box starts
            // with SelectedIndex -1.
            LanguageSelector = Add(settingsPanel, new ComboBox());
            LanguageSelector.Items.Add(new ComboBoxItem { Content = "English", Tag = "en" });
            LanguageSelector.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            // Attached after the item is added. Nothing in this builder changes the selection, so
            // the handler does not run during construction.
            LanguageSelector.SelectionChanged += LanguageSelector_SelectionChanged;

            // Beta features
            Tb_settings_content_betafeatures_icon = Add(settingsPanel, new TextBlock { Text = "🧪" });
            Tb_settings_content_betafeatures_label = Add(settingsPanel, new TextBlock { Text = "Beta features" });
            Tb_settings_content_betafeatures_desc = Add(settingsPanel, new TextBlock { Text = "Shows features that are still being tested." });
            // Beta-features switch with separate Checked and Unchecked handlers.
            Tb_settings_content_betafeatures_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_betafeatures_checkbox.Checked += Tb_settings_content_betafeatures_checkbox_Checked;
            Tb_settings_content_betafeatures_checkbox.Unchecked += Tb_settings_content_betafeatures_checkbox_Unchecked;

            // Expert mode
            Tb_settings_content_expertmode_icon = Add(settingsPanel, new TextBlock { Text = "🎓" });
            Tb_settings_content_expertmode_label = Add(settingsPanel, new TextBlock { Text = "Expert mode" });
            Tb_settings_content_expertmode_desc = Add(settingsPanel, new TextBlock { Text = "Skips confirmation prompts." });
            // Expert-mode switch with separate Checked and Unchecked handlers.
            Tb_settings_content_expertmode_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_expertmode_checkbox.Checked += Tb_settings_content_expertmode_checkbox_Checked;
            Tb_settings_content_expertmode_checkbox.Unchecked += Tb_settings_content_expertmode_checkbox_Unchecked;

            // Online services
            Tb_settings_content_enable_online_services_icon = Add(settingsPanel, new TextBlock { Text = "🌐" });
            Tb_settings_content_enable_online_services_label = Add(settingsPanel, new TextBlock { Text = "Online services" });
            Tb_settings_content_enable_online_services_desc = Add(settingsPanel, new TextBlock { Text = "Allows update checks and online messages." });
            // Shares both handlers with the first-setup online-services checkbox, so either box
            // raises the same code.
            Tb_settings_content_enable_online_services_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_enable_online_services_checkbox.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
            Tb_settings_content_enable_online_services_checkbox.Unchecked += Tb_settings_content_enable_online_services_Unchecked;

            // App autostart
            Tb_settings_content_appautostart_icon = Add(settingsPanel, new TextBlock { Text = "🚀" });
            Tb_settings_content_appautostart_label = Add(settingsPanel, new TextBlock { Text = "Autostart" });
            Tb_settings_content_appautostarte_desc = Add(settingsPanel, new TextBlock { Text = "Starts the app when you sign in to Windows." });
            Tb_settings_content_appautostart_combobox = Add(settingsPanel, new ComboBox());
            // The item order is the AutoStartState order; the code uses the enum as index.
            AddItems(Tb_settings_content_appautostart_combobox, AutoStartItems);
            Tb_settings_content_appautostart_combobox.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            // Handler shared with the first-setup autostart box. Both are filled from
            // AutoStartItems, so index 1 means "Enabled" in either.
            Tb_settings_content_appautostart_combobox.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;

            // Start app minimized
            Tb_settings_content_StartAppMinimized_icon = Add(settingsPanel, new TextBlock { Text = "🗕" });
            Tb_settings_content_StartAppMinimized_label = Add(settingsPanel, new TextBlock { Text = "Start minimized" });
            Tb_settings_content_StartAppMinimized_desc = Add(settingsPanel, new TextBlock { Text = "Starts the app with its window minimized." });
            // Each of the next three switches has its own Checked and Unchecked handler pair.
            Tb_settings_content_StartAppMinimized_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_StartAppMinimized_checkbox.Checked += Tb_settings_content_StartAppMinimized_checkbox_Checked;
            Tb_settings_content_StartAppMinimized_checkbox.Unchecked += Tb_settings_content_StartAppMinimized_Unchecked;

            // Stay open in background
            Tb_settings_content_AppStayOpenInBackground_icon = Add(settingsPanel, new TextBlock { Text = "📌" });
            Tb_settings_content_AppStayOpenInBackground_label = Add(settingsPanel, new TextBlock { Text = "Keep running in background" });
            Tb_settings_content_AppStayOpenInBackground_desc = Add(settingsPanel, new TextBlock { Text = "Closing the window hides the app instead of exiting it." });
            Tb_settings_content_AppStayOpenInBackground_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_AppStayOpenInBackground_checkbox.Checked += Tb_settings_content_AppStayOpenInBackground_checkbox_Checked;
            Tb_settings_content_AppStayOpenInBackground_checkbox.Unchecked += Tb_settings_content_AppStayOpenInBackground_Unchecked;

            // Minimize to tray
            Tb_settings_content_Minimize_to_tray_icon = Add(settingsPanel, new TextBlock { Text = "📥" });
            Tb_settings_content_Minimize_to_tray_label = Add(settingsPanel, new TextBlock { Text = "Minimize to tray" });
            Tb_settings_content_Minimize_to_tray_desc = Add(settingsPanel, new TextBlock { Text = "Minimizing hides the window to the notification area." });
            Tb_settings_content_Minimize_to_tray_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_Minimize_to_tray_checkbox.Checked += Tb_settings_content_Minimize_to_tray_checkbox_Checked;
            Tb_settings_content_Minimize_to_tray_checkbox.Unchecked += Tb_settings_content_Minimize_to_tray_Unchecked;

            // Username
            Tb_settings_content_username_icon = Add(settingsPanel, new TextBlock { Text = "👤" });
            Tb_settings_content_username_label = Add(settingsPanel, new TextBlock { Text = "Username" });
            Tb_settings_content_username_desc = Add(settingsPanel, new TextBlock { Text = "Name shown in the dashboard greeting." });
            // Name input. The save button after it carries the Click handler.
            Tb_settings_content_username_input = Add(settingsPanel, new TextBox());
            Tb_settings_content_username_savebutton = Add(settingsPanel, new Button { Content = "Save" });
            Tb_settings_content_username_savebutton.Click += Tb_settings_content_username_saveButton_Click;

            // Theme
            Tb_settings_content_theme_icon = Add(settingsPanel, new TextBlock { Text = "🎨" });
            Tb_settings_content_theme_label = Add(settingsPanel, new TextBlock { Text = "Theme" });
            Tb_settings_content_theme_desc = Add(settingsPanel, new TextBlock { Text = "Background and accent colors of the app." });
            ComboBox_theme_settingstab = Add(settingsPanel, new ComboBox());
            // Filled from ThemeItems, like the first-setup theme box, so a theme has the same
            // index in both; for example, index 16 is "Windows 11 Mica".
            AddItems(ComboBox_theme_settingstab, ThemeItems);
            // Shared with the first-setup theme box. No SelectedIndex is set, so the box starts at
            // -1, not at index 0.
            ComboBox_theme_settingstab.SelectionChanged += ComboBox_theme_SelectionChanged;
            ComboBox_theme_settingstab.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;

            // Follow system theme
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_icon = Add(settingsPanel, new TextBlock { Text = "🌓" });
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_label = Add(settingsPanel, new TextBlock { Text = "Follow system dark mode" });
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_desc = Add(settingsPanel, new TextBlock { Text = "Switches the app theme along with the Windows dark mode." });
            // Follow-dark-mode switch with separate Checked and Unchecked handlers.
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.Checked += Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox_Checked;
            Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox.Unchecked += Tb_settings_content_SwitchAppThemeOnSystemDarkModeState_checkbox_Unchecked;

            // New dark theme colors for Mica
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_icon = Add(settingsPanel, new TextBlock { Text = "🪟" });
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_label = Add(settingsPanel, new TextBlock { Text = "New dark colors for Mica" });
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_desc = Add(settingsPanel, new TextBlock { Text = "Uses the new dark color palette with the Windows 11 Mica theme." });
            // Mica color switch with separate Checked and Unchecked handlers.
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox = Add(settingsPanel, new CheckBox { Content = "Enable" });
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.Checked += Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox_Checked;
            Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox.Unchecked += Tb_settings_content_UseNewDarkThemeColorsForWin11Mica_checkbox_Unchecked;

            // Reset settings
            Tb_settings_content_resetsettings_icon = Add(settingsPanel, new TextBlock { Text = "♻" });
            Tb_settings_content_resetsettings_label = Add(settingsPanel, new TextBlock { Text = "Reset settings" });
            Tb_settings_content_resetsettings_desc = Add(settingsPanel, new TextBlock { Text = "Deletes all settings, restarts the app and opens the setup." });
            // Reset button, the last element of the settings card.
            Tb_settings_content_resetsettings_button = Add(settingsPanel, new Button { Content = "Reset" });
            Tb_settings_content_resetsettings_button.Click += Tb_settings_content_resetsettings_Button_Click;
        }

        /// <summary>
        /// Builds the help tab with about, tab info, version table and contact cards.
        /// </summary>
        private void BuildHelpTab()
        {
            // Index 11 of tabControl, the last tab.
            tabControl.Items.Add(Tab_Help = new TabItem { Name = "Tab_Help", Header = "Help" });
            // Content is a vertical StackPanel: the about card first, then the three-column help
            // grid.
            Tab_Help.Content = stackpanel_helptab_allcontent = new StackPanel();

            // About this app
            border_help_aboutthisapp_grid = Add(stackpanel_helptab_allcontent, new Grid());
            border_help_aboutthisapp = Add(border_help_aboutthisapp_grid, new Border());
            // About card: the border's child is a WrapPanel with the heading and one text.
            border_help_aboutthisapp.Child = wp_help = new WrapPanel();
            tb_help = Add(wp_help, new TextBlock { Text = "About this app" });
            tb_help_text = Add(wp_help, new TextBlock { Text = "IxnoVio is a toolbox for Windows system administration." });

            // Tabs and version info
            wrappanel_help_TabsAndVersioninfo = Add(stackpanel_helptab_allcontent, new Grid());
            // The three columns are stored in fields and use default one-star widths.
            wrappanel_help_TabsAndVersioninfo.ColumnDefinitions.Add(helpcol0 = new ColumnDefinition());
            wrappanel_help_TabsAndVersioninfo.ColumnDefinitions.Add(helpcol1 = new ColumnDefinition());
            wrappanel_help_TabsAndVersioninfo.ColumnDefinitions.Add(helpcol2 = new ColumnDefinition());
            // This grid has three columns and three rows. The tab info card sits in row 0, column
            // 0. The version table starts in column 1; the resize code moves it to column 2, or to
            // row 1 (helprow1) of column 0 in the narrow layout. The contact card has row 2 across
            // all columns.
            AddAutoRows(wrappanel_help_TabsAndVersioninfo, 1);
            // Stored as helprow1 between two Auto rows, so it is row 1.
            wrappanel_help_TabsAndVersioninfo.RowDefinitions.Add(helprow1 = new RowDefinition());
            AddAutoRows(wrappanel_help_TabsAndVersioninfo, 1);

            // Two-argument Add leaves the tab info card in row 0, column 0.
            border_help_Tabsinfo_grid = Add(wrappanel_help_TabsAndVersioninfo, new Grid());
            border_help_Tabsinfo = Add(border_help_Tabsinfo_grid, new Border());
            border_help_Tabsinfo.Child = grid_help_Tabsinfo = new Grid();
            // Row 0 holds the title; the code hides the named rows by setting their height to 0.
            AddAutoRows(grid_help_Tabsinfo, 1);
            // The three named rows become rows 1, 2 and 3 of the tab info grid.
            grid_help_Tabsinfo.RowDefinitions.Add(grid_help_Tabsinfo_Row_AdmiFile = new RowDefinition { Height = GridLength.Auto });
            grid_help_Tabsinfo.RowDefinitions.Add(grid_help_Tabsinfo_Row_Software = new RowDefinition { Height = GridLength.Auto });
            grid_help_Tabsinfo.RowDefinitions.Add(grid_help_Tabsinfo_Row_betafeatures = new RowDefinition { Height = GridLength.Auto });
            // The beta-features title and text share their row, side by side.
            AddColumns(grid_help_Tabsinfo, GridLength.Auto, Star);
            // The title spans both columns of row 0.
            textblock_help_tabs = Add(grid_help_Tabsinfo, new TextBlock { Text = "Tabs" }, 0, 0, 2);
            // Rows 1 and 2 get no elements in this builder. The beta title and text go into row 3,
            // the betafeatures row.
            wrappanel_help_TabsAndVersioninfo_betafeatures_title = Add(grid_help_Tabsinfo, new TextBlock { Text = "Beta features" }, 3, 0);
            wrappanel_help_TabsAndVersioninfo_betafeatures_text = Add(grid_help_Tabsinfo, new TextBlock { Text = "Beta features can be turned on in the settings." }, 3, 1);

            // Version table
            border_help_Versioninfo_grid = Add(wrappanel_help_TabsAndVersioninfo, new Grid());
            // SetColumn together with the two-argument Add puts the version card in row 0, column
            // 1.
            Grid.SetColumn(border_help_Versioninfo_grid, 1);
            border_help_Versioninfo = Add(border_help_Versioninfo_grid, new Border());
            var versionTable = new Grid();
            border_help_Versioninfo.Child = versionTable;
            // Columns: name, type, version. Rows: product line, column headers, then one row per
            // component; the code hides a component by setting its named row's height to 0.
            AddColumns(versionTable, GridLength.Auto, GridLength.Auto, Star);
            // Rows built by these calls: 0 to 4 plain, 5 LicenseFile, 6 plain, 7 AppDeploy, 8
            // AppDeployData, 9 plain, 10 AdmiFile, 11 AdmiBot. The component rows below use
            // exactly these indexes, so inserting a row shifts every later index.
            AddAutoRows(versionTable, 5);
            versionTable.RowDefinitions.Add(border_help_Versioninfo_Grid_Rows_LicenseFile = new RowDefinition { Height = GridLength.Auto });
            AddAutoRows(versionTable, 1);
            versionTable.RowDefinitions.Add(border_help_Versioninfo_Grid_Rows_AppDeploy = new RowDefinition { Height = GridLength.Auto });
            versionTable.RowDefinitions.Add(border_help_Versioninfo_Grid_Rows_AppDeployData = new RowDefinition { Height = GridLength.Auto });
            AddAutoRows(versionTable, 1);
            versionTable.RowDefinitions.Add(border_help_Versioninfo_Grid_Rows_AdmiFile = new RowDefinition { Height = GridLength.Auto });
            versionTable.RowDefinitions.Add(border_help_Versioninfo_Grid_Rows_AdmiBot = new RowDefinition { Height = GridLength.Auto });
            // Row 0: product name in column 0, creator text in column 1 and the diagnostics button
            // in column 2.
            textblock_product_name = Add(versionTable, new TextBlock { Text = "IxnoVio" }, 0, 0);
            Button_OpenInfoDialog = Add(versionTable, new Button { Content = "Diagnostics" }, 0, 2);
            Button_OpenInfoDialog.Click += BtnShowDiagnostics_Click;
            // Added after the button, but placed in column 1, between the product name and the
            // button.
            textblock_creator_name = Add(versionTable, new TextBlock { Text = "by Minolix" }, 0, 1);
            textblock_version_number_IxnoVio_table_column1 = Add(versionTable, new TextBlock { Text = "Component" }, 1, 0);
            textblock_version_number_IxnoVio_table_column2 = Add(versionTable, new TextBlock { Text = "Type" }, 1, 1);
            textblock_version_number_IxnoVio_table_column3 = Add(versionTable, new TextBlock { Text = "Version" }, 1, 2);
            // From row 2 on, one component per row, with name, type and version in columns 0 to 2.
            // The version cells start empty and are filled by the bindings below.
            textblock_version_number_IxnoVio_name = Add(versionTable, new TextBlock { Text = "IxnoVio" }, 2, 0);
            textblock_version_number_IxnoVio_type = Add(versionTable, new TextBlock { Text = "App" }, 2, 1);
            textblock_version_number_IxnoVio_version = Add(versionTable, new TextBlock(), 2, 2);
            textblock_version_number_gui_name = Add(versionTable, new TextBlock { Text = "GUI" }, 3, 0);
            textblock_version_number_gui_type = Add(versionTable, new TextBlock { Text = "Module" }, 3, 1);
            textblock_version_number_gui_version = Add(versionTable, new TextBlock(), 3, 2);
            textblock_version_number_admicore_name = Add(versionTable, new TextBlock { Text = "AdmiCore" }, 4, 0);
            textblock_version_number_admicore_type = Add(versionTable, new TextBlock { Text = "Module" }, 4, 1);
            textblock_version_number_admicore_version = Add(versionTable, new TextBlock(), 4, 2);
            textblock_version_number_licensefile_name = Add(versionTable, new TextBlock { Text = "License file" }, 5, 0);
            textblock_version_number_licensefile_type = Add(versionTable, new TextBlock { Text = "Data" }, 5, 1);
            textblock_version_number_licensefile_version = Add(versionTable, new TextBlock(), 5, 2);
            // Row 6 is a plain Auto row, so this component has no named row.
            textblock_version_number_monitoring_name = Add(versionTable, new TextBlock { Text = "PELBEDOR-ServerMonitoring" }, 6, 0);
            textblock_version_number_monitoring_type = Add(versionTable, new TextBlock { Text = "Module" }, 6, 1);
            textblock_version_number_monitoring_version = Add(versionTable, new TextBlock(), 6, 2);
            textblock_version_number_krb_appdeploy_name = Add(versionTable, new TextBlock { Text = "PELBEDOR-AppDeploy" }, 7, 0);
            textblock_version_number_krb_appdeploy_type = Add(versionTable, new TextBlock { Text = "Module" }, 7, 1);
            textblock_version_number_krb_appdeploy_version = Add(versionTable, new TextBlock(), 7, 2);
            textblock_version_number_krb_appdeploy_files_name = Add(versionTable, new TextBlock { Text = "PELBEDOR-AppDeploy data" }, 8, 0);
            textblock_version_number_krb_appdeploy_files_type = Add(versionTable, new TextBlock { Text = "Data" }, 8, 1);
            textblock_version_number_krb_appdeploy_files_version = Add(versionTable, new TextBlock(), 8, 2);
            // Row 9, like row 6, is a plain Auto row with no field.
            textblock_version_number_ad_control_name = Add(versionTable, new TextBlock { Text = "AD-Control" }, 9, 0);
            textblock_version_number_ad_type = Add(versionTable, new TextBlock { Text = "Module" }, 9, 1);
            textblock_version_number_ad_control_version = Add(versionTable, new TextBlock(), 9, 2);
            textblock_version_number_AdmiFile_name = Add(versionTable, new TextBlock { Text = "AdmiFile" }, 10, 0);
            textblock_version_number_AdmiFile_type = Add(versionTable, new TextBlock { Text = "Module" }, 10, 1);
            textblock_version_number_AdmiFile_version = Add(versionTable, new TextBlock(), 10, 2);
            textblock_version_number_AdmiBot_name = Add(versionTable, new TextBlock { Text = "AdmiBot" }, 11, 0);
            textblock_version_number_AdmiBot_type = Add(versionTable, new TextBlock { Text = "Module" }, 11, 1);
            textblock_version_number_AdmiBot_version = Add(versionTable, new TextBlock(), 11, 2);
            // The version values come from the window's DataContext (_visibleData).
            textblock_version_number_IxnoVio_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.CurrentAppVersionStable));
            // nameof turns each VisibleData property into its name at compile time, so a renamed
            // property breaks the build here instead of leaving the cell empty.
            textblock_version_number_gui_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_MainAppGUI));
            textblock_version_number_admicore_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_AdmiCore));
            textblock_version_number_licensefile_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_LicenseFile));
            textblock_version_number_monitoring_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_PELBEDOR_ServerMonitoring));
            textblock_version_number_krb_appdeploy_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_PELBEDOR_AppDeploy));
            textblock_version_number_krb_appdeploy_files_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_PELBEDOR_AppDeploy_data));
            textblock_version_number_ad_control_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_PELBEDOR_AD_Control));
            textblock_version_number_AdmiFile_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_AdmiFile));
            textblock_version_number_AdmiBot_version.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_AdmiBot));

            // Contact
            // Row 2 of the help grid, across all three columns.
            border_helptab_contact_grid = Add(wrappanel_help_TabsAndVersioninfo, new Grid(), 2, 0, 3);
            // Contact card, a WrapPanel with the label, spacer, text row and description.
            border_helptab_contact = Add(border_helptab_contact_grid, new Border());
            border_helptab_contact.Child = WrapPanel_helptab_contact = new WrapPanel();
            textblock_contact_label = Add(WrapPanel_helptab_contact, new TextBlock { Text = "Contact" });
            // Empty Border between the contact label and the privacy-policy button.
            textblock_contact_icon = Add(WrapPanel_helptab_contact, new Border());
            Button_OpenPrivacyPolicy = Add(WrapPanel_helptab_contact, new Button { Content = "Privacy policy" });
            Button_OpenPrivacyPolicy.Click += Button_OpenPrivacyPolicy_Click;
            WrapPanel_helptab_contact_spacerline = Add(WrapPanel_helptab_contact, new Border());
            WrapPanel_helptab_contact_row1 = Add(WrapPanel_helptab_contact, new WrapPanel());
            textblock_contact_text = Add(WrapPanel_helptab_contact_row1, new TextBlock { Text = "Questions or problems? Write to " });
            // The address text sits between a leading text and a trailing period in the same
            // WrapPanel.
            textblock_contact_mailadress = Add(WrapPanel_helptab_contact_row1, new TextBlock { Text = "support@ticketdesk.example" });
            // TextBlock has no Click event, so MouseDown takes its place. MouseEnter and
            // MouseLeave form a pair for the hover state.
            textblock_contact_mailadress.MouseEnter += Textblock_border_bottomLink_MouseEnter;
            textblock_contact_mailadress.MouseLeave += Textblock_border_bottomLink_MouseLeave;
            textblock_contact_mailadress.MouseDown += Textblock_border_bottomLink_MouseDown;
            textblock_contact_text_after = Add(WrapPanel_helptab_contact_row1, new TextBlock { Text = "." });
            WrapPanel_helptab_contact_desc = Add(WrapPanel_helptab_contact, new WrapPanel());
            textblock_contact_desc = Add(WrapPanel_helptab_contact_desc, new TextBlock { Text = "Clicking the address opens a prepared ticket mail." });
        }

        /// <summary>
        /// Builds the first setup landing page and the first setup settings page.
        /// </summary>
        private void BuildFirstSetup()
        {
            // Landing page
            scrollviewer_firstsetup_landingpage = Add(RootGrid, new ScrollViewer { Visibility = Visibility.Collapsed, IsEnabled = false }, 1, 0, RootGridColumns);
            // The landing page content is a one-cell Grid holding the main border. It shares
            // RootGrid row 1 with tabControl and, added later, draws over it when shown.
            scrollviewer_firstsetup_landingpage.Content = grid_firstsetup_landingpage_allcontent = new Grid();
            FirstSetup_landingpage_MainBorder = Add(grid_firstsetup_landingpage_allcontent, new Border());
            FirstSetup_landingpage_MainBorder.Child = FirstSetup_landingpage_MainBorder_desc = new WrapPanel();
            tb_firstsetup_landingpage_wrappannel_header = Add(FirstSetup_landingpage_MainBorder_desc, new WrapPanel());
            tb_firstsetup_landingpage_wrappannel_header_applogo = Add(tb_firstsetup_landingpage_wrappannel_header, new WrapPanel());
            tb_firstsetup_landingpage_wrappannel_border_header_applogo = Add(tb_firstsetup_landingpage_wrappannel_header_applogo, new Border());
            // Logo slot: an unnamed 32 by 32 Grid. This builder adds no image to it.
            tb_firstsetup_landingpage_wrappannel_border_header_applogo.Child = new Grid { Width = 32, Height = 32 };
            tb_firstsetup_landingpage_wrappannel_header_title = Add(tb_firstsetup_landingpage_wrappannel_header, new WrapPanel());
            firstsetup_landingpage_app_title = Add(tb_firstsetup_landingpage_wrappannel_header_title, new TextBlock { Text = "Welcome to IxnoVio" });
            // First-setup language picker with the same single "en" item as the settings picker,
            // but with its own SelectionChanged handler.
            LanguageSelector_Firstsetup = Add(FirstSetup_landingpage_MainBorder_desc, new ComboBox());
            // One item per shipped StringResources dictionary; Tag is the language code.
            LanguageSelector_Firstsetup.Items.Add(new ComboBoxItem { Content = "English", Tag = "en" });
            LanguageSelector_Firstsetup.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            LanguageSelector_Firstsetup.SelectionChanged += LanguageSelector_Firstsetup_SelectionChanged;
            // Feature presentation: a point title and its description in one WrapPanel.
            Wrappanel_FirstSetup_FeaturePresentation = Add(FirstSetup_landingpage_MainBorder_desc, new WrapPanel());
            FirstSetup_FeaturePresentation_KRBAppDeploy_Point = Add(Wrappanel_FirstSetup_FeaturePresentation, new TextBlock { Text = "Software installation" });
            FirstSetup_FeaturePresentation_KRBAppDeploy_Desc = Add(Wrappanel_FirstSetup_FeaturePresentation, new TextBlock { Text = "Installs common programs with one click." });
            // Button that leads from the landing page to the settings page, with its own Click
            // handler.
            Button_firstsetup_landingpage_nextpage = Add(FirstSetup_landingpage_MainBorder_desc, new Button { Content = "Next" });
            Button_firstsetup_landingpage_nextpage.Click += Button_firstsetup_landingpage_nextpage_Click;

            // Settings page
            firstsetup_scrollviewer = Add(RootGrid, new ScrollViewer { Visibility = Visibility.Collapsed, IsEnabled = false }, 1, 0, RootGridColumns);
            firstsetup_scrollviewer.Content = grid_firstsetup_allcontent = new Grid();
            FirstSetup_MainBorder = Add(grid_firstsetup_allcontent, new Border());
            var firstSetupPanel = new StackPanel();
            FirstSetup_MainBorder.Child = firstSetupPanel;
            tb_firstsetup_settings_wrappannel_border_header_applogo = Add(firstSetupPanel, new Border());
            // Logo slot of the settings page, an unnamed 32 by 32 Grid like the one on the landing
            // page.
            tb_firstsetup_settings_wrappannel_border_header_applogo.Child = new Grid { Width = 32, Height = 32 };
            tb_firstsetup_desc_text = Add(firstSetupPanel, new TextBlock { Text = "Enter your name and pick a theme:" });
            username_input_firstsetup = Add(firstSetupPanel, new TextBox());
            // Collapsed at first, so it takes no space until the name check shows it.
            username_input_firstsetup_error = Add(firstSetupPanel, new TextBlock { Visibility = Visibility.Collapsed });
            ComboBox_theme = Add(firstSetupPanel, new ComboBox());
            // Same item array as the settings-tab theme box, so both boxes share their indexes.
            AddItems(ComboBox_theme, ThemeItems);
            ComboBox_theme.SelectionChanged += ComboBox_theme_SelectionChanged;
            ComboBox_theme.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            Tb_settings_content_enable_online_services_desc_firstsetup = Add(firstSetupPanel, new TextBlock { Text = "Online services allow update checks and online messages." });
            // Uses the same Checked and Unchecked handlers as the settings-tab online-services
            // checkbox.
            Tb_settings_content_enable_online_services_checkbox_firstsetup = Add(firstSetupPanel, new CheckBox { Content = "Enable online services" });
            Tb_settings_content_enable_online_services_checkbox_firstsetup.Checked += Tb_settings_content_enable_online_services_checkbox_Checked;
            Tb_settings_content_enable_online_services_checkbox_firstsetup.Unchecked += Tb_settings_content_enable_online_services_Unchecked;
            Tb_settings_content_appautostarte_desc_firstsetup = Add(firstSetupPanel, new TextBlock { Text = "Start the app when you sign in to Windows:" });
            Tb_settings_content_appautostart_combobox_firstsetup = Add(firstSetupPanel, new ComboBox());
            // Same item order as the settings autostart box, and the same SelectionChanged
            // handler.
            AddItems(Tb_settings_content_appautostart_combobox_firstsetup, AutoStartItems);
            Tb_settings_content_appautostart_combobox_firstsetup.PreviewMouseWheel += ComboBox_PreviewMouseWheel_stopScrolling;
            Tb_settings_content_appautostart_combobox_firstsetup.SelectionChanged += Tb_settings_content_appautostart_combobox_SelectionChanged;
            // Last control of the settings page, with its own Click handler.
            Button_closeFirstSetupWindow = Add(firstSetupPanel, new Button { Content = "Finish setup" });
            Button_closeFirstSetupWindow.Click += Button_closeFirstSetupWindow_Click;
        }

        /// <summary>
        /// Builds the assistant popup, the notification popup and the tutorial overlay.
        /// </summary>
        private void BuildPopups()
        {
            // Assistant popup
            // StaysOpen = false closes the popup on a click outside it; it opens below its button.
            AdmiBotPopup = Add(RootGrid, new Popup { StaysOpen = false, PlacementTarget = ShowAdmiBotButton });
            // As a child of RootGrid, the popup is in the window's element tree, so its content
            // inherits the window's DataContext, which the version binding below uses. Closed
            // fires however the popup closes, including the outside click.
            AdmiBotPopup.Closed += AdmiBotPopup_Closed;
            // Chain: popup, border, then a vertical StackPanel holding header, clear button,
            // spacer, chat output, input and send button.
            AdmiBotPopup.Child = AdmiBotPopup_border = new Border();
            var admiBotPanel = new StackPanel();
            AdmiBotPopup_border.Child = admiBotPanel;
            AdmiBotPopup_header_icon = Add(admiBotPanel, new TextBlock { Text = "🤖" });
            AdmiBotPopup_header_label = Add(admiBotPanel, new TextBlock { Text = "AdmiBot" });
            AdmiBotPopup_header_label_versionnumber_label = Add(admiBotPanel, new TextBlock { Text = "Version" });
            AdmiBotPopup_header_label_versionnumber = Add(admiBotPanel, new TextBlock());
            // Binds the same property as the AdmiBot row of the help version table, so both show
            // one value.
            AdmiBotPopup_header_label_versionnumber.SetBinding(TextBlock.TextProperty, nameof(VisibleData.Var_Version_AdmiBot));
            ClearAdmiBotOutput = Add(admiBotPanel, new Button { Content = "Clear" });
            ClearAdmiBotOutput.Click += ClearAdmiBotOutput_Click;
            AdmiBotPopup_label_spacer = Add(admiBotPanel, new Border());
            // RichTextBox for the chat history, between the spacer and the input box.
            ChatOutput = Add(admiBotPanel, new RichTextBox());
            UserInput = Add(admiBotPanel, new TextBox());
            // Preview event: the handler sees each key before the TextBox processes it, so it can
            // act on keys such as Enter before they change the text.
            UserInput.PreviewKeyDown += UserInput_KeyDown;
            UserInput.TextChanged += UserInput_TextChanged;
            // Starts disabled, right below the input box.
            SendButton = Add(admiBotPanel, new Button { Content = "Send", IsEnabled = false });
            SendButton.Click += SendButton_Click;

            // Notification popup
            MessagePopup = Add(RootGrid, new Popup { StaysOpen = false, PlacementTarget = ShowMessagesButton });
            MessagePopup.Closed += MessagePopup_Closed;
            MessagePopup.Child = MessagePopup_border = new Border();
            var messagePanel = new StackPanel();
            MessagePopup_border.Child = messagePanel;
            // Count text at the top of the popup; it starts empty.
            MessagePopup_label_NotificationNumber = Add(messagePanel, new TextBlock());
            Button_border_bottom_updatemessage = Add(messagePanel, new Button { Content = "Online messages" });
            Button_border_bottom_updatemessage.Click += Button_border_bottom_updatemessage_Click;
            ClearNotificationPopup = Add(messagePanel, new Button { Content = "Clear all" });
            ClearNotificationPopup.Click += ClearNotificationPopup_Click;
            MessagePopup_label_spacer = Add(messagePanel, new Border());
            MessageList = Add(messagePanel, new ListView());
            // Each notification shows its header in the accent colour, its text block and a delete
            // button whose Tag is the Message, as DeleteMessageNotificationPopup_Click expects.
            var messageItem = new FrameworkElementFactory(typeof(StackPanel));
            // FontSize and Foreground are set through TextElement's attached properties on the
            // StackPanel, so they inherit to every text in the item. The header then overrides
            // Foreground with AccentColor.
            messageItem.SetBinding(TextElement.FontSizeProperty, new Binding(nameof(Message.FontSize)));
            messageItem.SetBinding(TextElement.ForegroundProperty, new Binding(nameof(Message.FontColor)));
            var messageHeader = new FrameworkElementFactory(typeof(TextBlock));
            messageHeader.SetBinding(TextBlock.TextProperty, new Binding(nameof(Message.Header)));
            messageHeader.SetBinding(TextBlock.ForegroundProperty, new Binding(nameof(Message.AccentColor)));
            messageItem.AppendChild(messageHeader);
            // Message.Text is a ready-made TextBlock (it may hold a link), so it is shown as content.
            var messageText = new FrameworkElementFactory(typeof(ContentPresenter));
            messageText.SetBinding(ContentPresenter.ContentProperty, new Binding(nameof(Message.Text)));
            messageItem.AppendChild(messageText);
            var messageDelete = new FrameworkElementFactory(typeof(Button));
            messageDelete.SetValue(ContentControl.ContentProperty, "Delete");
            // An empty Binding binds to the item itself, so each delete button's Tag is the
            // Message it was created for.
            messageDelete.SetBinding(FrameworkElement.TagProperty, new Binding());
            // AddHandler on the factory attaches the Click handler to every button the template
            // creates.
            messageDelete.AddHandler(ButtonBase.ClickEvent, new RoutedEventHandler(DeleteMessageNotificationPopup_Click));
            messageItem.AppendChild(messageDelete);
            // Set directly as ItemTemplate, so the ListView uses it for every item, whatever the
            // item's type.
            MessageList.ItemTemplate = new DataTemplate(typeof(Message)) { VisualTree = messageItem };
            // Loaded fires once the list is in the loaded element tree.
            MessageList.Loaded += MessageList_Loaded;

            // Tutorial overlay
            border_tutorial = Add(RootGrid, new Border { Visibility = Visibility.Collapsed, IsEnabled = false }, 1, 0, RootGridColumns);
            border_tutorial.Child = ScrollViewer_border_tutorial = new ScrollViewer();
            // The inner grid starts collapsed too, so showing the tutorial needs both the border
            // and this grid made visible.
            ScrollViewer_border_tutorial.Content = grid_tutorial_usageinfo = new Grid { Visibility = Visibility.Collapsed };
            AddAutoRows(grid_tutorial_usageinfo, 2);
            // Rectangle in row 0 of the tutorial grid, above the columns grid in row 1.
            border_tutorial_usageinfo = Add(grid_tutorial_usageinfo, new Rectangle());
            grid_tutorial_usageinfo_columns = Add(grid_tutorial_usageinfo, new Grid(), 1, 0);
            // Two-argument Add places the close button in cell 0,0 of the inner columns grid.
            border_tutorial_closeButton = Add(grid_tutorial_usageinfo_columns, new Button { Content = "Close" });
            border_tutorial_closeButton.Click += Border_tutorial_closeButton_Click;
        }
    }
}
