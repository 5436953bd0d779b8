/*
 * Connects the named controls of the main settings window to fields and event handlers once the
 * window's XAML content has been initialized. OnInitialized lets the base class finish its work
 * and then calls ConnectControls. ConnectControls resolves each control by name with FindName,
 * casts it to its declared type, stores it in a field and subscribes that control's handlers. The
 * fields are grouped by page: tree menu, slideshow, panel, network, language and time, security,
 * status, signage, application, colour test and dialog buttons. Every field stays null until
 * ConnectControls has run, so any code that touches these controls depends on OnInitialized having
 * completed.
 */
using MahApps.Metro.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

using epSettingApp;


namespace epSettingApp
{
    /// <summary>
    /// MainWindow.xaml のコントロールとイベントの接続 (ConnectControls)
    /// </summary>
    public partial class MainWindow : MetroWindow
    {
        // Tree menu
        private TreeView treeView;
        /// <summary>
        /// Tree entries that have their own TreeViewItem field. Numbers 4, 5, 6, 10 and 11 have
        /// buttons but no TreeViewItem field, so those entries can only be reached through their
        /// buttons.
        /// </summary>
        private TreeViewItem treeItem1;
        private TreeViewItem treeItem2;
        private TreeViewItem treeItem3;
        private TreeViewItem treeItem7;
        private TreeViewItem treeItem8;
        private TreeViewItem treeItem9;
        private TreeViewItem treeItemApp;
        private TreeViewItem treeItemApp0;
        private TreeViewItem treeItemCustom;
        private TreeViewItem treeItemColorTest;
        /// <summary>
        /// Arrow images paired by name with four tree entries. ConnectControls only looks them up
        /// and attaches no handlers, so any change to them has to be made through these fields.
        /// </summary>
        private Image treeItem2_arrow;
        private Image treeItem8_arrow;
        private Image treeItemApp_arrow;
        private Image treeItemCustom_arrow;
        /// <summary>
        /// Most tree entries come as a pair of buttons. ConnectControls subscribes Click only on
        /// the button without the "bg" suffix, so the "bg" button of each pair is held as a field
        /// but raises nothing into this class.
        /// </summary>
        private Button BtnTreeItem1bg;
        private Button BtnTreeItem1;
        private Button BtnTreeItem2bg;
        private Button BtnTreeItem2;
        private Button BtnTreeItem3bg;
        private Button BtnTreeItem3;
        private Button BtnTreeItem4bg;
        private Button BtnTreeItem4;
        private Button BtnTreeItem5bg;
        private Button BtnTreeItem5;
        private Button BtnTreeItem6bg;
        private Button BtnTreeItem6;
        private Button BtnTreeItem7bg;
        private Button BtnTreeItem7;
        private Button BtnTreeItem8bg;
        private Button BtnTreeItem8;
        private Button BtnTreeItem9bg;
        private Button BtnTreeItem9;
        private Button BtnTreeItem10bg;
        private Button BtnTreeItem10;
        private Button BtnTreeItem11bg;
        private Button BtnTreeItem11;
        private Button BtnTreeItemAppbg;
        private Button BtnTreeItemApp;
        /// <summary>
        /// BtnTreeItemApp1 and BtnTreeItemApp2 have no "bg" partner, unlike the numbered entries,
        /// and each gets its own Click handler.
        /// </summary>
        private Button BtnTreeItemApp1;
        private Button BtnTreeItemApp2;
        private Button BtnTreeItemCustombg;
        private Button BtnTreeItemCustom;
        /// <summary>
        /// The colour test entry has a single button and a TreeViewItem, with no "bg" button or
        /// arrow image.
        /// </summary>
        private Button BtnTreeItemColor;

        // Slideshow settings
        private Grid MenuItem7;
        /// <summary>
        /// Both of these buttons are wired to the same Click handler, BtnEP_SSsetting_get_Click, so
        /// pressing either starts the same action. Only BtnEP_SSsetting_get also receives the
        /// PreviewDrop and PreviewDragOver handlers.
        /// </summary>
        private Button BtnEP_SSsetting_get;
        private Button BtnEP_SSsetting;
        /// <summary>
        /// Path box for the slideshow page. It takes only the preview drag handlers, not Click or
        /// Drop.
        /// </summary>
        private TextBox EP_SSsetting_path;
        /// <summary>
        /// The image list drives the preview through its SelectionChanged handler. The add, up,
        /// down and delete buttons below each have their own Click handler acting on this list.
        /// </summary>
        private ListBox EP_SSsetting_imageList;
        private Button BtnimageList_add;
        private Button BtnimageList_up;
        private Button BtnimageList_down;
        private Button BtnimageList_del;
        /// <summary>
        /// Orientation and aspect selectors, each with its own SelectionChanged handler. They sit
        /// next to the two preview images prev_image and prev_image_p.
        /// </summary>
        private ComboBox EP_SSsetting_landport;
        private ComboBox EP_SSsetting_aspect;
        /// <summary>
        /// Two preview images that are only looked up here. Which one is used is left to the
        /// handlers that change orientation or selection.
        /// </summary>
        private Image prev_image;
        private Image prev_image_p;
        private ComboBox EP_SSsetting_rotation;
        /// <summary>
        /// Auto slide is a MahApps ToggleSwitch, so ConnectControls hooks its Toggled event rather
        /// than Checked or Unchecked.
        /// </summary>
        private ToggleSwitch EP_SSsetting_autoSlide;
        private ComboBox EP_SSsetting_intervalh;
        private ComboBox EP_SSsetting_interval;
        /// <summary>
        /// Power save mode gets no handler in ConnectControls; its state is only available through
        /// this field.
        /// </summary>
        private ToggleSwitch EP_SSsetting_PowerSaveMode;
        private Button BtnEP_SSsetting_clear;
        private Button BtnSave2;

        // Panel settings
        private Grid MenuItem2;
        /// <summary>
        /// The panel settings page keeps its path box without handlers. Loading, resetting and
        /// saving are each bound to a separate button.
        /// </summary>
        private TextBox EP_setting_path;
        private Button BtnSettings_get;
        private Button EPsetting_SettingReset;
        private Button BtnSavePanelSetting2;
        private Grid MenuItem3;
        private ComboBox EPsetting_DefaultApp;
        /// <summary>
        /// Two ComboBoxItem entries inside EPsetting_DefaultApp are resolved by name on their own,
        /// so they can be addressed directly rather than by index in the combo box.
        /// </summary>
        private ComboBoxItem EPsetting_added_software;
        private ComboBoxItem EPsetting_prein_software;

        // Network settings
        private Grid MenuItem4;
        /// <summary>
        /// Network settings page. Several toggles and combo boxes here have handlers that react to
        /// their state, while the plain text fields for SSID, addresses, gateway, mask and DNS have
        /// none.
        /// </summary>
        private ToggleSwitch EPsetting_BT;
        private ToggleSwitch EPsetting_NetworkEnable;
        private TextBox EPsetting_WiFiSSID;
        private ComboBox EPsetting_WiFiSecurity;
        /// <summary>
        /// Each password on the network and signage pages is held three times: a PasswordBox, a
        /// plain TextBox and a CheckBox. The CheckBox routes both Checked and Unchecked to one
        /// handler, which therefore has to read the box's state itself to know which way it
        /// changed.
        /// </summary>
        private PasswordBox EPsetting_WiFiPW;
        private TextBox EPsetting_WiFiPW_text;
        private CheckBox EPsetting_WiFiPW_check;
        private ToggleSwitch EPsetting_DHCP;
        private TextBox EPsetting_IPAddress;
        private TextBox EPsetting_Gateway;
        private TextBox EPsetting_SubnetMask;
        private TextBox EPsetting_DNS;
        /// <summary>
        /// Grid holding the 802.1X items. It is looked up but gets no handler, unlike the Enable
        /// toggle and the auth combo box that follow it.
        /// </summary>
        private Grid EPsetting_WiFi_802_items;
        private ToggleSwitch EPsetting_WiFi_802_Enable;
        private ComboBox EPsetting_WiFi_802_auth;
        private TextBox EPsetting_WiFi_802_user;
        private PasswordBox EPsetting_WiFi_802_PW;
        private TextBox EPsetting_WiFi_802_PW_text;
        private CheckBox EPsetting_WiFi_802_PW_check;
        /// <summary>
        /// Status and date labels for the client and server certificate sections. They are only
        /// looked up here and have no handlers.
        /// </summary>
        private Label EPsetting_WiFi_802_status;
        private Label EPsetting_WiFi_802_statusDate;
        private ToggleSwitch EPsetting_WiFi_802_client_delete;
        /// <summary>
        /// Client and server certificate sections each have a file button with its own Click
        /// handler and a delete toggle with its own Toggled handler. The file path text boxes get
        /// no handlers.
        /// </summary>
        private Button Btn_WiFi_802_client_file;
        private TextBox EPsetting_WiFi_802_file;
        private PasswordBox EPsetting_WiFi_802_key_PW;
        private TextBox EPsetting_WiFi_802_key_PW_text;
        private CheckBox EPsetting_WiFi_802_key_PW_check;
        private ToggleSwitch EPsetting_WiFi_802_server_Enable;
        private Label EPsetting_WiFi_802_server_status;
        private Label EPsetting_WiFi_802_server_statusDate;
        private ToggleSwitch EPsetting_WiFi_802_server_delete;
        private Button Btn_WiFi_802_server_file;
        private TextBox EPsetting_WiFi_802_server_file;
        private TextBox EPsetting_WiFi_802_server_domain;

        // Language / time settings
        private Grid MenuItem5;
        /// <summary>
        /// Language label for the panel settings. It is separate from language_tool and
        /// EPsetting_Language_tool on the application page, and the two language combo boxes have
        /// different SelectionChanged handlers.
        /// </summary>
        private Label language;
        private ComboBox EPsetting_Language;
        private ToggleSwitch EPsetting_NetworkTime;
        private DatePicker EPsetting_Date;
        /// <summary>
        /// Fully qualified as the MahApps TimePicker, because the window mixes WPF and MahApps
        /// control types.
        /// </summary>
        private MahApps.Metro.Controls.TimePicker EPsetting_Time;
        private ComboBox EPsetting_Timezone;
        private ComboBox EPsetting_TemperetureMode;

        // Security settings
        private Grid MenuItem6;
        /// <summary>
        /// Only the admin password toggle gets a handler here; key lock and USB port prohibition
        /// are held as fields only.
        /// </summary>
        private ToggleSwitch EPsetting_AdminPW;
        private ToggleSwitch EPsetting_KeyLockEnable;
        private ToggleSwitch EPsetting_USBportProhibit;

        // Panel status
        private Grid MenuItem1;
        /// <summary>
        /// Status page. Only BtnStatus_get has a handler, and the labels beneath it receive no
        /// handlers in ConnectControls.
        /// </summary>
        private Button BtnStatus_get;
        private Label EPstatus_model;
        private Label EPstatus_SN;
        private Label EPstatus_panelInfo;
        private Label EPstatus_Storage;
        private Label EPstatus_IPAddress;
        private Label EPstatus_MacAddress;
        private Label EPstatus_BT_DeviceName;
        private Label EPstatus_BT_MacAddress;
        private Label EPstatus_EncryptStatus;
        private Label EPstatus_FW_version;

        // Signage settings
        private Grid MenuItem8;
        /// <summary>
        /// Signage settings page. Like the panel page, it has its own path box and separate load,
        /// reset and save buttons.
        /// </summary>
        private TextBox ES_setting_path;
        private Button Btn_eSignage_get;
        private Button ESsetting_SettingReset;
        private Button BtnSaveESSetting2;
        private Grid MenuItem9;
        private ComboBox ESsetting_ContentStorage;
        private ToggleSwitch ESsetting_launch;
        private TextBox ESsetting_panelName;
        private TextBox ESsetting_groupName;
        private TextBox ESsetting_comment1;
        private TextBox ESsetting_comment2;
        private TextBox ESsetting_comment3;
        private Grid MenuItem10;
        private ComboBox ESsetting_deliveryMethod;
        /// <summary>
        /// The FTP, HTTP and proxy port boxes share textBox_PreviewTextInput and
        /// textBox_PreviewExecuted. The host, user, group and player text boxes get neither.
        /// </summary>
        private TextBox ESsetting_FTP_port;
        private TextBox ESsetting_FTP_user;
        private PasswordBox ESsetting_FTP_pw;
        private TextBox ESsetting_FTP_pw_text;
        private CheckBox ESsetting_FTP_pw_check;
        private TextBox ESsetting_HTTP_host;
        private TextBox ESsetting_HTTP_port;
        private TextBox ESsetting_HTTP_user;
        private PasswordBox ESsetting_HTTP_pw;
        private TextBox ESsetting_HTTP_pw_text;
        private CheckBox ESsetting_HTTP_pw_check;
        private ToggleSwitch ESsetting_clockAdjust;
        private ToggleSwitch ESsetting_HTTPmode;
        private TextBox ESsetting_groupID;
        private TextBox ESsetting_playerID;
        private TextBox ESsetting_proxy_host;
        private TextBox ESsetting_proxy_port;
        private TextBox ESsetting_proxy_user;
        private PasswordBox ESsetting_proxy_pw;
        private TextBox ESsetting_proxy_pw_text;
        private CheckBox ESsetting_proxy_pw_check;
        private Grid MenuItem11;
        private ToggleSwitch ESsetting_reboot;
        /// <summary>
        /// Reboot time uses the MahApps TimePicker, like EPsetting_Time.
        /// </summary>
        private MahApps.Metro.Controls.TimePicker ESsetting_rebootTime;
        private ComboBox ESsetting_rotation;
        private TextBox ESsetting_USB_dialogTime;

        // Application settings
        private Grid MenuItemApp1;
        /// <summary>
        /// Application page toggles for startup and encryption key, each with its own Toggled
        /// handler, plus a button that resets all settings.
        /// </summary>
        private ToggleSwitch APsetting_StartupEnable;
        private ToggleSwitch APsetting_EncryptKey;
        private Button Btn_All_reset;
        private Label language_tool;
        private ComboBox EPsetting_Language_tool;
        private Grid MenuItemApp2;
        /// <summary>
        /// Version label on the second application page. That page's grid also feeds ColorTest_flag
        /// on MouseDown.
        /// </summary>
        private Label AppVersion;

        // Color test
        private Grid MenuItemColorTest;
        /// <summary>
        /// Colour test buttons, each with its own Click handler.
        /// </summary>
        private Button Color_131;
        private Button Color_251;

        // Dialog buttons
        private Button BtnOK;
        /// <summary>
        /// The dialog's OK and Close buttons each get their own Click handler, separate from the
        /// window's Closing event.
        /// </summary>
        private Button BtnClose;

        /// <summary>
        /// FindName can only resolve names that the loaded XAML has registered. Running the lookups
        /// after base.OnInitialized means the window's content is in place first.
        /// </summary>
        protected override void OnInitialized(EventArgs e) {
            base.OnInitialized(e);
            // ConnectControls must run only once per window. A second call would subscribe every
            // handler again, so each event would run its handler twice.
            ConnectControls();
        }

        /// <summary>
        /// The casts are direct. A name that is missing from the XAML leaves the field null, and
        /// the event subscription right after it throws NullReferenceException. A name bound to
        /// another control type throws InvalidCastException.
        /// </summary>
        private void ConnectControls() {
            // Closing is raised before the window closes, so MainWindow_Closing runs before the
            // close goes ahead.
            Closing += MainWindow_Closing;

            treeView = (TreeView)FindName("treeView");
            treeView.SelectedItemChanged += TreeView_SelectedItemChanged;
            // The tree view and the MenuItemApp2 grid both send MouseDown to ColorTest_flag, so
            // that handler is reached from two different parts of the window.
            treeView.MouseDown += ColorTest_flag;
            // The tree entries are resolved in the order 7, 2, 3, 4, 6, 5, 1, 8 and so on, not by
            // number. Each lookup is independent, so this order does not change the result.
            treeItem7 = (TreeViewItem)FindName("treeItem7");
            BtnTreeItem7bg = (Button)FindName("BtnTreeItem7bg");
            BtnTreeItem7 = (Button)FindName("BtnTreeItem7");
            BtnTreeItem7.Click += BtnTreeItem7_Click;
            treeItem2 = (TreeViewItem)FindName("treeItem2");
            BtnTreeItem2bg = (Button)FindName("BtnTreeItem2bg");
            BtnTreeItem2 = (Button)FindName("BtnTreeItem2");
            BtnTreeItem2.Click += BtnTreeItem2_Click;
            treeItem2_arrow = (Image)FindName("treeItem2_arrow");
            treeItem3 = (TreeViewItem)FindName("treeItem3");
            BtnTreeItem3bg = (Button)FindName("BtnTreeItem3bg");
            BtnTreeItem3 = (Button)FindName("BtnTreeItem3");
            BtnTreeItem3.Click += BtnTreeItem3_Click;
            BtnTreeItem4bg = (Button)FindName("BtnTreeItem4bg");
            BtnTreeItem4 = (Button)FindName("BtnTreeItem4");
            BtnTreeItem4.Click += BtnTreeItem4_Click;
            BtnTreeItem6bg = (Button)FindName("BtnTreeItem6bg");
            BtnTreeItem6 = (Button)FindName("BtnTreeItem6");
            BtnTreeItem6.Click += BtnTreeItem6_Click;
            BtnTreeItem5bg = (Button)FindName("BtnTreeItem5bg");
            BtnTreeItem5 = (Button)FindName("BtnTreeItem5");
            BtnTreeItem5.Click += BtnTreeItem5_Click;
            treeItem1 = (TreeViewItem)FindName("treeItem1");
            BtnTreeItem1bg = (Button)FindName("BtnTreeItem1bg");
            BtnTreeItem1 = (Button)FindName("BtnTreeItem1");
            BtnTreeItem1.Click += BtnTreeItem1_Click;
            treeItem8 = (TreeViewItem)FindName("treeItem8");
            BtnTreeItem8bg = (Button)FindName("BtnTreeItem8bg");
            BtnTreeItem8 = (Button)FindName("BtnTreeItem8");
            BtnTreeItem8.Click += BtnTreeItem8_Click;
            treeItem8_arrow = (Image)FindName("treeItem8_arrow");
            treeItem9 = (TreeViewItem)FindName("treeItem9");
            BtnTreeItem9bg = (Button)FindName("BtnTreeItem9bg");
            BtnTreeItem9 = (Button)FindName("BtnTreeItem9");
            BtnTreeItem9.Click += BtnTreeItem9_Click;
            BtnTreeItem10bg = (Button)FindName("BtnTreeItem10bg");
            BtnTreeItem10 = (Button)FindName("BtnTreeItem10");
            BtnTreeItem10.Click += BtnTreeItem10_Click;
            BtnTreeItem11bg = (Button)FindName("BtnTreeItem11bg");
            BtnTreeItem11 = (Button)FindName("BtnTreeItem11");
            BtnTreeItem11.Click += BtnTreeItem11_Click;
            treeItemApp = (TreeViewItem)FindName("treeItemApp");
            BtnTreeItemAppbg = (Button)FindName("BtnTreeItemAppbg");
            BtnTreeItemApp = (Button)FindName("BtnTreeItemApp");
            BtnTreeItemApp.Click += BtnTreeItemApp_Click;
            treeItemApp_arrow = (Image)FindName("treeItemApp_arrow");
            // treeItemApp0 is looked up but gets no handler; its children App1 and App2 are
            // reached through their own buttons.
            treeItemApp0 = (TreeViewItem)FindName("treeItemApp0");
            BtnTreeItemApp1 = (Button)FindName("BtnTreeItemApp1");
            BtnTreeItemApp1.Click += BtnTreeItemApp1_Click;
            BtnTreeItemApp2 = (Button)FindName("BtnTreeItemApp2");
            BtnTreeItemApp2.Click += BtnTreeItemApp2_Click;
            treeItemCustom = (TreeViewItem)FindName("treeItemCustom");
            BtnTreeItemCustombg = (Button)FindName("BtnTreeItemCustombg");
            BtnTreeItemCustom = (Button)FindName("BtnTreeItemCustom");
            BtnTreeItemCustom.Click += BtnTreeItemCustom_Click;
            treeItemCustom_arrow = (Image)FindName("treeItemCustom_arrow");
            treeItemColorTest = (TreeViewItem)FindName("treeItemColorTest");
            BtnTreeItemColor = (Button)FindName("BtnTreeItemColor");
            BtnTreeItemColor.Click += BtnTreeItemColor_Click;

            // Slideshow page wiring. Drag and drop handlers are spread over several controls, so a
            // file dropped on any of them goes to the same handlers.
            MenuItem7 = (Grid)FindName("MenuItem7");
            BtnEP_SSsetting_get = (Button)FindName("BtnEP_SSsetting_get");
            BtnEP_SSsetting_get.Click += BtnEP_SSsetting_get_Click;
            // Bubbling DragOver and Drop are attached alongside the tunnelling PreviewDragOver and
            // PreviewDrop. The preview pair runs first, from the window down to the target, and
            // the plain pair runs afterwards on the way back up.
            BtnEP_SSsetting_get.DragOver += EP_SSsetting_DragOver;
            BtnEP_SSsetting_get.Drop += EP_SSsetting_Drop;
            BtnEP_SSsetting_get.PreviewDrop += EP_SSsetting_PreviewDrop;
            BtnEP_SSsetting_get.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            BtnEP_SSsetting = (Button)FindName("BtnEP_SSsetting");
            // Same Click handler as BtnEP_SSsetting_get. This button gets DragOver and Drop but no
            // preview drag handlers.
            BtnEP_SSsetting.Click += BtnEP_SSsetting_get_Click;
            BtnEP_SSsetting.DragOver += EP_SSsetting_DragOver;
            BtnEP_SSsetting.Drop += EP_SSsetting_Drop;
            EP_SSsetting_path = (TextBox)FindName("EP_SSsetting_path");
            // The text box takes only the preview drag events. The preview handlers therefore see
            // a drop on the box before the box itself can act on it.
            EP_SSsetting_path.PreviewDrop += EP_SSsetting_PreviewDrop;
            EP_SSsetting_path.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            EP_SSsetting_imageList = (ListBox)FindName("EP_SSsetting_imageList");
            // Changing the selected image raises ImageList_SelectionChanged. The up, down and
            // delete handlers below act on the same list.
            EP_SSsetting_imageList.SelectionChanged += ImageList_SelectionChanged;
            BtnimageList_add = (Button)FindName("BtnimageList_add");
            BtnimageList_add.Click += Btn_imageListAdd_Click;
            BtnimageList_up = (Button)FindName("BtnimageList_up");
            BtnimageList_up.Click += Up_Click;
            BtnimageList_down = (Button)FindName("BtnimageList_down");
            BtnimageList_down.Click += Down_Click;
            BtnimageList_del = (Button)FindName("BtnimageList_del");
            BtnimageList_del.Click += Btn_imageListDel_Click;
            EP_SSsetting_landport = (ComboBox)FindName("EP_SSsetting_landport");
            EP_SSsetting_landport.SelectionChanged += Landport_selected;
            EP_SSsetting_aspect = (ComboBox)FindName("EP_SSsetting_aspect");
            EP_SSsetting_aspect.SelectionChanged += Aspect_selected;
            prev_image = (Image)FindName("prev_image");
            prev_image_p = (Image)FindName("prev_image_p");
            EP_SSsetting_rotation = (ComboBox)FindName("EP_SSsetting_rotation");
            // The rotation and interval combo boxes also take the preview drag handlers, so a drop
            // on them goes to the same handlers as a drop on the slideshow buttons.
            EP_SSsetting_rotation.PreviewDrop += EP_SSsetting_PreviewDrop;
            EP_SSsetting_rotation.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            EP_SSsetting_rotation.SelectionChanged += ImageRotation_selected;
            EP_SSsetting_autoSlide = (ToggleSwitch)FindName("EP_SSsetting_autoSlide");
            // Toggled fires for both directions of the switch, so the handler has to read the
            // switch state itself.
            EP_SSsetting_autoSlide.Toggled += EPsetting_autoslide_checked;
            EP_SSsetting_intervalh = (ComboBox)FindName("EP_SSsetting_intervalh");
            EP_SSsetting_intervalh.PreviewDrop += EP_SSsetting_PreviewDrop;
            EP_SSsetting_intervalh.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            EP_SSsetting_intervalh.SelectionChanged += EP_SSsetting_intervalh_Selected;
            EP_SSsetting_interval = (ComboBox)FindName("EP_SSsetting_interval");
            EP_SSsetting_interval.PreviewDrop += EP_SSsetting_PreviewDrop;
            EP_SSsetting_interval.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            EP_SSsetting_interval.SelectionChanged += EP_SSsetting_interval_Selected;
            EP_SSsetting_PowerSaveMode = (ToggleSwitch)FindName("EP_SSsetting_PowerSaveMode");
            // The clear button has all four drag handlers as well as its Click handler.
            BtnEP_SSsetting_clear = (Button)FindName("BtnEP_SSsetting_clear");
            BtnEP_SSsetting_clear.Click += BtnEP_SSsetting_clear_Click;
            BtnEP_SSsetting_clear.DragOver += EP_SSsetting_DragOver;
            BtnEP_SSsetting_clear.Drop += EP_SSsetting_Drop;
            BtnEP_SSsetting_clear.PreviewDrop += EP_SSsetting_PreviewDrop;
            BtnEP_SSsetting_clear.PreviewDragOver += EP_SSsetting_PreviewDragOver;
            // The slideshow save button is wired here; the panel and signage pages have their own
            // save buttons wired further down.
            BtnSave2 = (Button)FindName("BtnSave2");
            BtnSave2.Click += BtnSave2_Click;

            MenuItem2 = (Grid)FindName("MenuItem2");
            // The panel path box is only looked up, with no drag or input handlers.
            EP_setting_path = (TextBox)FindName("EP_setting_path");
            BtnSettings_get = (Button)FindName("BtnSettings_get");
            BtnSettings_get.Click += BtnEPSettings_get_Click;
            EPsetting_SettingReset = (Button)FindName("EPsetting_SettingReset");
            EPsetting_SettingReset.Click += EPsetting_SettingReset_Click;
            BtnSavePanelSetting2 = (Button)FindName("BtnSavePanelSetting2");
            BtnSavePanelSetting2.Click += BtnSavePanelSetting2_Click;
            MenuItem3 = (Grid)FindName("MenuItem3");
            EPsetting_DefaultApp = (ComboBox)FindName("EPsetting_DefaultApp");
            // The default app selector reports changes through EP_Setting_appSelectionChanged. The
            // two items below are looked up so they can be reached without their index.
            EPsetting_DefaultApp.SelectionChanged += EP_Setting_appSelectionChanged;
            EPsetting_added_software = (ComboBoxItem)FindName("EPsetting_added_software");
            EPsetting_prein_software = (ComboBoxItem)FindName("EPsetting_prein_software");

            MenuItem4 = (Grid)FindName("MenuItem4");
            EPsetting_BT = (ToggleSwitch)FindName("EPsetting_BT");
            EPsetting_NetworkEnable = (ToggleSwitch)FindName("EPsetting_NetworkEnable");
            // Network enable, DHCP, 802.1X enable and server enable are all ToggleSwitches wired
            // through Toggled, so each of their handlers fires on both on and off.
            EPsetting_NetworkEnable.Toggled += EPsetting_NetworkEnable_Checked;
            EPsetting_WiFiSSID = (TextBox)FindName("EPsetting_WiFiSSID");
            EPsetting_WiFiSecurity = (ComboBox)FindName("EPsetting_WiFiSecurity");
            EPsetting_WiFiSecurity.SelectionChanged += EPsetting_WiFiSecurity_changed;
            EPsetting_WiFiPW = (PasswordBox)FindName("EPsetting_WiFiPW");
            EPsetting_WiFiPW_text = (TextBox)FindName("EPsetting_WiFiPW_text");
            EPsetting_WiFiPW_check = (CheckBox)FindName("EPsetting_WiFiPW_check");
            // The same handler is attached to Checked and to Unchecked, so a single method handles
            // showing and hiding the password.
            EPsetting_WiFiPW_check.Checked += EPsetting_WiFiPW_checked;
            EPsetting_WiFiPW_check.Unchecked += EPsetting_WiFiPW_checked;
            EPsetting_DHCP = (ToggleSwitch)FindName("EPsetting_DHCP");
            EPsetting_DHCP.Toggled += EPsetting_DHCP_Checked;
            EPsetting_IPAddress = (TextBox)FindName("EPsetting_IPAddress");
            EPsetting_Gateway = (TextBox)FindName("EPsetting_Gateway");
            EPsetting_SubnetMask = (TextBox)FindName("EPsetting_SubnetMask");
            EPsetting_DNS = (TextBox)FindName("EPsetting_DNS");
            EPsetting_WiFi_802_items = (Grid)FindName("EPsetting_WiFi_802_items");
            EPsetting_WiFi_802_Enable = (ToggleSwitch)FindName("EPsetting_WiFi_802_Enable");
            // The 802.1X enable toggle and auth combo box each have their own handler; the item
            // grid above has none.
            EPsetting_WiFi_802_Enable.Toggled += EPsetting_WiFi_802_Enable_Checked;
            EPsetting_WiFi_802_auth = (ComboBox)FindName("EPsetting_WiFi_802_auth");
            EPsetting_WiFi_802_auth.SelectionChanged += EPsetting_WiFi_802_auth_changed;
            EPsetting_WiFi_802_user = (TextBox)FindName("EPsetting_WiFi_802_user");
            EPsetting_WiFi_802_PW = (PasswordBox)FindName("EPsetting_WiFi_802_PW");
            EPsetting_WiFi_802_PW_text = (TextBox)FindName("EPsetting_WiFi_802_PW_text");
            EPsetting_WiFi_802_PW_check = (CheckBox)FindName("EPsetting_WiFi_802_PW_check");
            EPsetting_WiFi_802_PW_check.Checked += EPsetting_WiFi_802_client_PW_checked;
            EPsetting_WiFi_802_PW_check.Unchecked += EPsetting_WiFi_802_client_PW_checked;
            EPsetting_WiFi_802_status = (Label)FindName("EPsetting_WiFi_802_status");
            EPsetting_WiFi_802_statusDate = (Label)FindName("EPsetting_WiFi_802_statusDate");
            EPsetting_WiFi_802_client_delete = (ToggleSwitch)FindName("EPsetting_WiFi_802_client_delete");
            // The client and server delete toggles are both wired through Toggled, each to its own
            // handler.
            EPsetting_WiFi_802_client_delete.Toggled += EPsetting_WiFi_802_delete_client_Checked;
            Btn_WiFi_802_client_file = (Button)FindName("Btn_WiFi_802_client_file");
            Btn_WiFi_802_client_file.Click += Btn_WiFi_802_Add_file_Click;
            EPsetting_WiFi_802_file = (TextBox)FindName("EPsetting_WiFi_802_file");
            EPsetting_WiFi_802_key_PW = (PasswordBox)FindName("EPsetting_WiFi_802_key_PW");
            EPsetting_WiFi_802_key_PW_text = (TextBox)FindName("EPsetting_WiFi_802_key_PW_text");
            EPsetting_WiFi_802_key_PW_check = (CheckBox)FindName("EPsetting_WiFi_802_key_PW_check");
            EPsetting_WiFi_802_key_PW_check.Checked += EPsetting_WiFi_802_key_PW_checked;
            EPsetting_WiFi_802_key_PW_check.Unchecked += EPsetting_WiFi_802_key_PW_checked;
            EPsetting_WiFi_802_server_Enable = (ToggleSwitch)FindName("EPsetting_WiFi_802_server_Enable");
            EPsetting_WiFi_802_server_Enable.Toggled += EPsetting_WiFi_802_server_Enable_Checked;
            EPsetting_WiFi_802_server_status = (Label)FindName("EPsetting_WiFi_802_server_status");
            EPsetting_WiFi_802_server_statusDate = (Label)FindName("EPsetting_WiFi_802_server_statusDate");
            EPsetting_WiFi_802_server_delete = (ToggleSwitch)FindName("EPsetting_WiFi_802_server_delete");
            EPsetting_WiFi_802_server_delete.Toggled += EPsetting_WiFi_802_delete_server_Checked;
            Btn_WiFi_802_server_file = (Button)FindName("Btn_WiFi_802_server_file");
            Btn_WiFi_802_server_file.Click += Btn_WiFi_802_server_Add_file_Click;
            EPsetting_WiFi_802_server_file = (TextBox)FindName("EPsetting_WiFi_802_server_file");
            EPsetting_WiFi_802_server_domain = (TextBox)FindName("EPsetting_WiFi_802_server_domain");

            MenuItem5 = (Grid)FindName("MenuItem5");
            // The language label is only looked up. The combo box beside it carries the
            // SelectionChanged handler.
            language = (Label)FindName("language");
            EPsetting_Language = (ComboBox)FindName("EPsetting_Language");
            EPsetting_Language.SelectionChanged += EPsetting_Language_SelectionChanged;
            EPsetting_NetworkTime = (ToggleSwitch)FindName("EPsetting_NetworkTime");
            // Only the network time toggle is wired on this page; the date, time, timezone and
            // temperature controls are held as fields only.
            EPsetting_NetworkTime.Toggled += EPsetting_NetworkTime_checked;
            EPsetting_Date = (DatePicker)FindName("EPsetting_Date");
            EPsetting_Time = (MahApps.Metro.Controls.TimePicker)FindName("EPsetting_Time");
            EPsetting_Timezone = (ComboBox)FindName("EPsetting_Timezone");
            EPsetting_TemperetureMode = (ComboBox)FindName("EPsetting_TemperetureMode");

            MenuItem6 = (Grid)FindName("MenuItem6");
            EPsetting_AdminPW = (ToggleSwitch)FindName("EPsetting_AdminPW");
            EPsetting_AdminPW.Toggled += EPsetting_AdminPW_checked;
            EPsetting_KeyLockEnable = (ToggleSwitch)FindName("EPsetting_KeyLockEnable");
            EPsetting_USBportProhibit = (ToggleSwitch)FindName("EPsetting_USBportProhibit");

            MenuItem1 = (Grid)FindName("MenuItem1");
            // The status page grid receives the slideshow handlers for DragOver, Drop and
            // DragLeave. A drag over the status page therefore goes through the same handlers as
            // one over the slideshow controls, and only this grid also reports DragLeave.
            MenuItem1.DragOver += EP_SSsetting_DragOver;
            MenuItem1.Drop += EP_SSsetting_Drop;
            MenuItem1.DragLeave += EP_SSsetting_DragLeave;
            BtnStatus_get = (Button)FindName("BtnStatus_get");
            // The status labels below are only looked up. BtnEPStatus_get_Click is the only
            // handler on this page.
            BtnStatus_get.Click += BtnEPStatus_get_Click;
            EPstatus_model = (Label)FindName("EPstatus_model");
            EPstatus_SN = (Label)FindName("EPstatus_SN");
            EPstatus_panelInfo = (Label)FindName("EPstatus_panelInfo");
            EPstatus_Storage = (Label)FindName("EPstatus_Storage");
            EPstatus_IPAddress = (Label)FindName("EPstatus_IPAddress");
            EPstatus_MacAddress = (Label)FindName("EPstatus_MacAddress");
            EPstatus_BT_DeviceName = (Label)FindName("EPstatus_BT_DeviceName");
            EPstatus_BT_MacAddress = (Label)FindName("EPstatus_BT_MacAddress");
            EPstatus_EncryptStatus = (Label)FindName("EPstatus_EncryptStatus");
            EPstatus_FW_version = (Label)FindName("EPstatus_FW_version");

            MenuItem8 = (Grid)FindName("MenuItem8");
            ES_setting_path = (TextBox)FindName("ES_setting_path");
            Btn_eSignage_get = (Button)FindName("Btn_eSignage_get");
            Btn_eSignage_get.Click += BtnESSettings_get_Click;
            ESsetting_SettingReset = (Button)FindName("ESsetting_SettingReset");
            ESsetting_SettingReset.Click += ESsetting_SettingReset_Click;
            BtnSaveESSetting2 = (Button)FindName("BtnSaveESSetting2");
            BtnSaveESSetting2.Click += BtnSaveESsetting2_Click;
            MenuItem9 = (Grid)FindName("MenuItem9");
            ESsetting_ContentStorage = (ComboBox)FindName("ESsetting_ContentStorage");
            ESsetting_launch = (ToggleSwitch)FindName("ESsetting_launch");
            ESsetting_panelName = (TextBox)FindName("ESsetting_panelName");
            ESsetting_groupName = (TextBox)FindName("ESsetting_groupName");
            ESsetting_comment1 = (TextBox)FindName("ESsetting_comment1");
            ESsetting_comment2 = (TextBox)FindName("ESsetting_comment2");
            ESsetting_comment3 = (TextBox)FindName("ESsetting_comment3");
            MenuItem10 = (Grid)FindName("MenuItem10");
            ESsetting_deliveryMethod = (ComboBox)FindName("ESsetting_deliveryMethod");
            ESsetting_deliveryMethod.SelectionChanged += ESsetting_deliveryMethod_Selected;
            ESsetting_FTP_port = (TextBox)FindName("ESsetting_FTP_port");
            // PreviewTextInput fires before typed text reaches the box, so its handler can stop
            // input by setting Handled.
            ESsetting_FTP_port.PreviewTextInput += textBox_PreviewTextInput;
            // Text can also arrive through commands such as Paste, which PreviewTextInput does not
            // see. AddHandler with CommandManager.PreviewExecutedEvent sends those command runs to
            // textBox_PreviewExecuted before they take effect.
            ESsetting_FTP_port.AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(textBox_PreviewExecuted));
            ESsetting_FTP_user = (TextBox)FindName("ESsetting_FTP_user");
            ESsetting_FTP_pw = (PasswordBox)FindName("ESsetting_FTP_pw");
            ESsetting_FTP_pw_text = (TextBox)FindName("ESsetting_FTP_pw_text");
            ESsetting_FTP_pw_check = (CheckBox)FindName("ESsetting_FTP_pw_check");
            // Like the network passwords, each signage password checkbox routes Checked and
            // Unchecked to one handler.
            ESsetting_FTP_pw_check.Checked += ESsetting_FTP_pw_checked;
            ESsetting_FTP_pw_check.Unchecked += ESsetting_FTP_pw_checked;
            ESsetting_HTTP_host = (TextBox)FindName("ESsetting_HTTP_host");
            ESsetting_HTTP_port = (TextBox)FindName("ESsetting_HTTP_port");
            ESsetting_HTTP_port.PreviewTextInput += textBox_PreviewTextInput;
            ESsetting_HTTP_port.AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(textBox_PreviewExecuted));
            ESsetting_HTTP_user = (TextBox)FindName("ESsetting_HTTP_user");
            ESsetting_HTTP_pw = (PasswordBox)FindName("ESsetting_HTTP_pw");
            ESsetting_HTTP_pw_text = (TextBox)FindName("ESsetting_HTTP_pw_text");
            ESsetting_HTTP_pw_check = (CheckBox)FindName("ESsetting_HTTP_pw_check");
            ESsetting_HTTP_pw_check.Checked += ESsetting_HTTP_pw_checked;
            ESsetting_HTTP_pw_check.Unchecked += ESsetting_HTTP_pw_checked;
            ESsetting_clockAdjust = (ToggleSwitch)FindName("ESsetting_clockAdjust");
            ESsetting_HTTPmode = (ToggleSwitch)FindName("ESsetting_HTTPmode");
            ESsetting_groupID = (TextBox)FindName("ESsetting_groupID");
            ESsetting_playerID = (TextBox)FindName("ESsetting_playerID");
            ESsetting_proxy_host = (TextBox)FindName("ESsetting_proxy_host");
            ESsetting_proxy_port = (TextBox)FindName("ESsetting_proxy_port");
            ESsetting_proxy_port.PreviewTextInput += textBox_PreviewTextInput;
            ESsetting_proxy_port.AddHandler(CommandManager.PreviewExecutedEvent, new ExecutedRoutedEventHandler(textBox_PreviewExecuted));
            ESsetting_proxy_user = (TextBox)FindName("ESsetting_proxy_user");
            ESsetting_proxy_pw = (PasswordBox)FindName("ESsetting_proxy_pw");
            ESsetting_proxy_pw_text = (TextBox)FindName("ESsetting_proxy_pw_text");
            ESsetting_proxy_pw_check = (CheckBox)FindName("ESsetting_proxy_pw_check");
            ESsetting_proxy_pw_check.Checked += ESsetting_proxy_pw_checked;
            ESsetting_proxy_pw_check.Unchecked += ESsetting_proxy_pw_checked;
            // The reboot page controls are only looked up here, with no handlers.
            MenuItem11 = (Grid)FindName("MenuItem11");
            ESsetting_reboot = (ToggleSwitch)FindName("ESsetting_reboot");
            ESsetting_rebootTime = (MahApps.Metro.Controls.TimePicker)FindName("ESsetting_rebootTime");
            ESsetting_rotation = (ComboBox)FindName("ESsetting_rotation");
            ESsetting_USB_dialogTime = (TextBox)FindName("ESsetting_USB_dialogTime");

            MenuItemApp1 = (Grid)FindName("MenuItemApp1");
            APsetting_StartupEnable = (ToggleSwitch)FindName("APsetting_StartupEnable");
            APsetting_StartupEnable.Toggled += APsetting_StartupEnable_checked;
            APsetting_EncryptKey = (ToggleSwitch)FindName("APsetting_EncryptKey");
            APsetting_EncryptKey.Toggled += APsetting_EncryptKey_checked;
            Btn_All_reset = (Button)FindName("Btn_All_reset");
            // The reset-all button is wired through Btn_Setting_AllReset_Click.
            Btn_All_reset.Click += Btn_Setting_AllReset_Click;
            language_tool = (Label)FindName("language_tool");
            EPsetting_Language_tool = (ComboBox)FindName("EPsetting_Language_tool");
            // The tool language combo box has its own handler, separate from
            // EPsetting_Language_SelectionChanged on the language and time page.
            EPsetting_Language_tool.SelectionChanged += EPsetting_Language_tool_SelectionChanged;
            MenuItemApp2 = (Grid)FindName("MenuItemApp2");
            // The second path into ColorTest_flag, next to the tree view's MouseDown.
            MenuItemApp2.MouseDown += ColorTest_flag;
            AppVersion = (Label)FindName("AppVersion");

            // The colour test page and its two buttons, each with its own Click handler.
            MenuItemColorTest = (Grid)FindName("MenuItemColorTest");
            Color_131 = (Button)FindName("Color_131");
            Color_131.Click += Color_test_131_Click;
            Color_251 = (Button)FindName("Color_251");
            Color_251.Click += Color_test_251_Click;

            // The dialog buttons are wired last. Their handlers are separate from
            // MainWindow_Closing, which was subscribed at the start.
            BtnOK = (Button)FindName("BtnOK");
            BtnOK.Click += BtnOK_Click;
            BtnClose = (Button)FindName("BtnClose");
            BtnClose.Click += BtnClose_Click;
        }
    }
}
