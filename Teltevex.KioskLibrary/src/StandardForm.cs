/*
 * Runs a full-screen kiosk form that stacks four views in one client area: an attract screen, a
 * navigation bar with a page viewer, a management control and an on-screen keyboard. Starting from
 * the attract screen leads to the page viewer through Start or StartUrl. Nav bar buttons navigate,
 * go back, go home or exit, and the exit path always returns to the attract screen and raises
 * OnAttractVisible. Pointer movement and menu presses restart an inactivity timer whose tick is
 * marshalled to the UI thread and runs that same exit path. Arrange sizes every view from the
 * client size and the ShowKeyboard flag, which each finished navigation copies from the page
 * viewer, so any change to that flag must be followed by Arrange.
 */
using System;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using System.Threading;

using Teltevex.Client;
using Teltevex.Client.GUI;
using Teltevex.Client.TouchGUI;
using Teltevex.Client.User;
using Teltevex.KioskLibrary;
using Teltevex.KioskLibrary.TouchControls;
using Teltevex.Client.GUI.Menus;
using System.IO;
using Teltevex.Client.GUI.ThreadSafe;

namespace Teltevex.KioskLibrary
{
    /// <summary>
    /// Kiosk main form. Subclasses customise it through ShowRefreshProducts, ManagementMenu,
    /// CustomError, XMLNavigateRequest, GoHome, Start, StartUrl and OnNavigationComplete.
    /// </summary>
    public class StandardForm : FullForm
    {
        #region Variables

        /// <summary>
        /// Backing delegate for OnAttractVisible. The event accessors update it without a lock, and
        /// MyNavBar_OnExit invokes it.
        /// </summary>
        private SimpleEventHandler AttractVisibleHandlers;
        /// <summary>
        /// Inactivity countdown, null while none is running. StartTimeout and
        /// AppSettings_OnTimeoutChanged create it; exiting, menu presses and the PIN dialogs
        /// dispose it.
        /// </summary>
        private System.Threading.Timer Timeout;
        private NavBar MyNavBar;
        /// <summary>
        /// Kept so that OnMenuPress can flip this item's check mark and store the new state in
        /// AppSettings.AutoUpdate.
        /// </summary>
        private MenuItemPlus AutoUpdate;
        /// <summary>
        /// The fully built context menu, kept apart from this.ContextMenu so it can be attached
        /// again when the menu lock is lifted.
        /// </summary>
        private ContextMenu SpareMenu;
        private Keyboard MyKeyboard;
        private IAttract MyAttract;
        private PageViewer MyPage;
        private ManagementMenu MyManagementControl;
        /// <summary>
        /// Whether the current page wants the on-screen keyboard. Arrange reads it, so every place
        /// that changes it calls Arrange afterwards.
        /// </summary>
        private Boolean ShowKeyboard;
        /// <summary>
        /// True from ShowLoading (when it leaves the attract screen) until the next finished
        /// navigation. OnPaint draws the loading overlay while it is set.
        /// </summary>
        private Boolean MyLoading;
        private ControlPanel MyControlPanel;
        private Boolean MyAlwaysShowHome;
        /// <summary>
        /// Snapshot of the attract screen that is drawn faintly under the loading overlay. It is
        /// disposed when navigation completes or when the next snapshot is taken.
        /// </summary>
        private Bitmap PageImage;

        #endregion
        #region Events

        /// <summary>
        /// Delegates are immutable, so each accessor builds a new combined delegate and swaps it in
        /// only if the field still holds the value it read. If another thread changed the field in
        /// between, CompareExchange returns that newer value, the comparison fails and the loop
        /// retries, so no subscription is lost.
        /// </summary>
        public event SimpleEventHandler OnAttractVisible
        {
            add
            {
                SimpleEventHandler Original;

                do
                {
                    Original = AttractVisibleHandlers;
                } while (Original != Interlocked.CompareExchange(ref AttractVisibleHandlers, Original + value, Original));
            }

            remove
            {
                SimpleEventHandler Original;

                do
                {
                    // Removing a handler that was never added yields the same delegate, so the
                    // exchange succeeds and the field is unchanged.
                    Original = AttractVisibleHandlers;
                } while (Original != Interlocked.CompareExchange(ref AttractVisibleHandlers, Original - value, Original));
            }
        }

        #endregion

        #region Functions/Subs

        /// <summary>
        /// Creates the child views, wires their events, builds the context menu and applies the
        /// menu lock. It ends with only the attract screen visible and the layout already computed.
        /// </summary>
        public StandardForm(String NewTitle, Icon NewIcon, IAttract NewAttract) : base(NewTitle, NewIcon, true)
        {
            Timeout = null;
            MyNavBar = new NavBar();
            AutoUpdate = null;
            SpareMenu = null;
            MyKeyboard = new Keyboard();
            MyAttract = null;
            MyPage = new PageViewer();
            MyManagementControl = new ManagementMenu();
            ShowKeyboard = false;
            MyLoading = false;
            MyAlwaysShowHome = false;
            PageImage = null;

            Spooler.Clear(true);

            // A null attract argument falls back to the library's default Attract control.
            if (NewAttract == null)
            {
                MyAttract = new Attract();
            }
            else
            {
                MyAttract = NewAttract;
            }

            base.Controls.Add(MyNavBar);
            base.Controls.Add(MyPage);
            base.Controls.Add(MyManagementControl);

            MyPage.OnNavigationComplete += new VString(MyPage_OnNavigationComplete);
            MyPage.OnXMLNavigateRequest += new VString(MyPage_OnXMLNavigateRequest);
            MyPage.OnNewValue += new VStringObject(MyPage_OnNewValue);
            MyPage.OnCustomError += new CustomErrorEventHandler(MyPage_OnCustomError);
            MyPage.OnCustomMessage += new CustomMessageEventHandler(MyPage_OnCustomMessage);
            
            MyNavBar.OnBack += new SimpleEventHandler(MyNavBar_OnBack);
            MyNavBar.OnHome += new SimpleEventHandler(MyNavBar_OnHome);
            MyNavBar.OnSearch += new SimpleEventHandler(MyNavBar_OnSearch);
            MyNavBar.OnPrinter += new SimpleEventHandler(MyNavBar_OnPrinter);
            MyNavBar.OnExit += new SimpleEventHandler(MyNavBar_OnExit);
            MyNavBar.OnUrl += new CustomToolHandler(MyNavBar_OnUrl);
            
            // Custom painting in WM_PAINT with double buffering and a redraw on every resize.
            // Together with the empty OnPaintBackground, this lets OnPaint draw the whole surface
            // in one pass.
            base.SetStyle(ControlStyles.UserMouse, true );
            base.SetStyle(ControlStyles.AllPaintingInWmPaint, true );
            base.SetStyle(ControlStyles.OptimizedDoubleBuffer, true );
            base.SetStyle(ControlStyles.ResizeRedraw, true );
            
            this.ContextMenu = new ContextMenu();

            SpareMenu = new ContextMenu();
            SpareMenu.MenuItems.Add(new MenuItemTitle(AppSettings.AppName));
            SpareMenu.MenuItems.Add(new MenuItemPlus("Preferences", Tico.Preferences, OnMenuPress, Shortcut.F3, "F3"));
            
            // ManagementMenu is virtual and is read during construction, so a subclass override
            // runs before the subclass constructor body. Overrides that return a constant behave
            // as expected here.
            if (ManagementMenu)
            {
                SpareMenu.MenuItems.Add(new MenuItemPlus("Management Menu", Tico.Mouse, OnMenuPress, Shortcut.CtrlM, "Ctrl+M"));
            }
            SpareMenu.MenuItems.Add(new MenuItemPlus("Styles", Tico.Style, OnMenuPress, Shortcut.F8, "F8"));

            if (ShowRefreshProducts)
            {
                SpareMenu.MenuItems.Add(new MenuItemPlus("Refresh Products", Tico.Refresh, OnMenuPress, Shortcut.CtrlF5, "Ctrl+F5"));
            }
            SpareMenu.MenuItems.Add(new MenuItemPlus("License", Tico.Key, OnMenuPress, Shortcut.CtrlL, "Ctrl+L"));
            SpareMenu.MenuItems.Add(new MenuItemPlus("About", Tico.Icon, OnMenuPress, Shortcut.CtrlI, "Ctrl+I"));
            SpareMenu.MenuItems.Add(new MenuItemPlus("TELTEVEX.com", Tico.OpenURL, OnMenuPress));
            // The Updates entry has no click handler of its own and only opens a submenu holding
            // Auto Update and Check For Updates.
            MenuItem UpdatesMenu = new MenuItemPlus("Updates", Tico.AutoUpdate, null);
            SpareMenu.MenuItems.Add(UpdatesMenu);
            AutoUpdate = new MenuItemPlus("Auto Update", Tico.AutoUpdateActiveCheckbox, OnMenuPress, Shortcut.CtrlShiftW, "Ctrl+Shift+W");
            // The check mark starts from the stored setting and is later toggled in OnMenuPress.
            AutoUpdate.Checked = AppSettings.AutoUpdate;
            UpdatesMenu.MenuItems.Add(AutoUpdate);
            UpdatesMenu.MenuItems.Add(new MenuItemPlus("Check For Updates", Tico.OpenURL, OnMenuPress, Shortcut.CtrlW, "Ctrl+W"));
            SpareMenu.MenuItems.Add(new MenuItemPlus("Help", Tico.Question, OnMenuPress, Shortcut.F1, "F1"));
            SpareMenu.MenuItems.Add(new MenuItemPlus("Quit", Tico.Exit, OnMenuPress, Shortcut.CtrlQ, "Ctrl+Q"));
                        
            // The control panel shares SpareMenu, and the PIN handlers open it as a modal dialog.
            MyControlPanel = new ControlPanel(SpareMenu, Icon, 4, true);
            AppSettings.OnMenuLockChanged += new SimpleEventHandler(AppSettings_OnMenuLockChanged);
            AppSettings.OnTouchKeyboardChanged += new SimpleEventHandler(AppSettings_OnTouchKeyboardChanged);
            AppSettings.OnTimeoutChanged += new SimpleEventHandler(AppSettings_OnTimeoutChanged);

            // When menus are locked, the context menu is removed. This is the same rule
            // AppSettings_OnMenuLockChanged applies later.
            if (AppSettings.MenuLock)
            {
                this.ContextMenu = null;
            }
            else
            {
                this.ContextMenu = SpareMenu;
            }
            
            // Every view except the attract screen starts hidden. The keyboard is shown only by
            // Arrange, and the other views by the navigation methods.
            base.Controls.Add(MyKeyboard);
            MyKeyboard.Visible = false;
            MyNavBar.Visible = false;
            MyPage.Visible = false;
            MyManagementControl.Visible = false;

            base.Controls.Add(MyAttract);
            MyAttract.OnStart += new SimpleEventHandler(MyAttract_OnStart);
            MyAttract.OnStartUrl += new VObjectString(MyAttract_OnStartUrl);
            
            // Style, Key and RightClick are static event sources, so any style change, queued key
            // or pointer movement reaches this form.
            Style.OnStyleChanged += new SimpleEventHandler(Style_OnStyleChanged);
            Key.OnSendKey += new SimpleEventHandler(Key_OnSendKey);
            RightClick.OnMove += new EventHandler(RightClick_OnMove);

            MyManagementControl.OnValueEdit += new VStringString(MyManagementControl_OnValueEdit);
            MyManagementControl.OnChoiceEdit += new ChoiceEditHandler(MyManagementControl_OnChoiceEdit);

            // Runs Arrange so every child has valid bounds before the form is first shown.
            OnResize(null);
            this.Activate();
            MyNavBar.Focus();
        }

        /// <summary>
        /// Default false. An override that returns true adds the Refresh Products item, but the
        /// value is only read once, in the constructor.
        /// </summary>
        public virtual bool ShowRefreshProducts
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Setting this updates the nav bar at once, passing false as the first flag and the new
        /// value as the second. MyPage_OnNavigationComplete ORs this property into the second flag
        /// after every navigation.
        /// </summary>
        public bool AlwaysShowHome
        {
            get
            {
                return MyAlwaysShowHome;
            }
            set
            {
                MyAlwaysShowHome = value;
                MyNavBar.CanGoBackward(false, value);
            }
        }

        public void RefreshAttract()
        {
            MyAttract.Refresh();
        }

        public void RefreshNavBar()
        {
            MyNavBar.Refresh();
        }

        public Single NavMaxFontHeight
        {
            get
            {
                return MyNavBar.MaxFontHeight;
            }
            set
            {
                MyNavBar.MaxFontHeight = value;
            }
        }

        /// <summary>
        /// Only the "exit" message does anything, returning to the attract screen. Every message,
        /// including unknown ones, returns null.
        /// </summary>
        private String MyPage_OnCustomMessage(String NewMessage)
        {
            switch (NewMessage)
            {
                case "exit":
                    MyNavBar_OnExit(this);
                    break;
            }
            return null;
        }


        public Bitmap CustomLogo
        {
            get
            {
                return MyNavBar.CustomLogo;
            }
            set
            {
                MyNavBar.CustomLogo = value;
            }
        }

        /// <summary>
        /// Routes page errors to the virtual CustomError so subclasses can supply their own page.
        /// </summary>
        private String MyPage_OnCustomError(String NewTitle, String NewMessage)
        {
            return CustomError(NewTitle, NewMessage);
        }

        /// <summary>
        /// Default of null means "no custom page". XMLNavigateRequest treats a null or empty result
        /// as a request for the built-in error page.
        /// </summary>
        public virtual String CustomError(String NewTitle, String NewMessage)
        {
            return null;
        }

        public Symbols ExitSymbol
        {
            get
            {
                return MyNavBar.ExitSymbol;
            }
            set
            {
                MyNavBar.ExitSymbol = value;
            }
        }

        public Boolean Animated
        {
            get
            {
                return MyAttract.Animated;
            }
            set
            {
                MyAttract.Animated = value;
            }
        }

        /// <summary>
        /// Handler for custom tool buttons. Navigation starts before the view switch, and the
        /// switch only happens when the page viewer was hidden (attract or management showing),
        /// after which only the nav bar and the page remain visible.
        /// </summary>
        private void MyNavBar_OnUrl(Object Sender, String Url, Boolean ClearHistory)
        {
            if (ClearHistory)
            {
                MyPage.ClearHistory();
            }
            MyPage.Navigate(Url);
            if (!MyPage.Visible)
            {
                MyAttract.Visible = false;
                MyKeyboard.Visible = false;
                MyNavBar.Visible = true;

                MyManagementControl.Visible = false;
                MyPage.Visible = true;
                MyPage.Focus();
            }
        }

        /// <summary>
        /// Public entry to the same exit path as the nav bar's exit button, with a null sender.
        /// </summary>
        public void Exit()
        {
            MyNavBar_OnExit(null);
        }

        public void AddCustomToolButton(String Text, Symbols Symbol, String Url, Boolean ClearHistory)
        {
            MyNavBar.AddCustomToolButton(Text, Symbol, Url, ClearHistory);
        }

        public void ChangeCustomVisibility(String Text, Boolean Visible)
        {
            MyNavBar.ChangeCustomVisibility(Text, Visible);
        }

        /// <summary>
        /// Builds a kiosk XML page with a title, help text and a choice list whose submit URL is
        /// xml:Management.ValueEdited. MyPage_OnXMLNavigateRequest routes that URL back to the
        /// management menu. A name starting with "~" is a language key: "~Timeout" gives
        /// Language.Get("Timeout") as the title and Language.Get("TimeoutHelp") as the help text.
        /// </summary>
        private void MyManagementControl_OnChoiceEdit(String NewName, String NewValue, String[] Choices)
        {
            //Management edit choice
            MyAttract.Visible = false;
            MyKeyboard.Visible = false;
            MyNavBar.Visible = true;

            MyManagementControl.Visible = false;
            MyPage.ClearHistory();

            StringBuilder ToAppend = new StringBuilder();
            ToAppend.Append("<kiosk>");
            String UsedValue = NewName;
            //Localise name
            if (NewName.StartsWith("~"))
            {
                UsedValue = Language.Get(NewName.Substring(1));
                ToAppend.Append("<title>" + Tools.XmlEncode(Language.Get(NewName.Substring(1))) + "</title>");
            }
            else
            {
                ToAppend.Append("<title>" + Tools.XmlEncode(NewName) + "</title>");
            }
            ToAppend.Append("<br />");
            //Localise help text
            if (NewName.StartsWith("~"))
            {
                ToAppend.Append("<info fontsize=\"small\">" + Tools.XmlEncode(Language.Get(NewName.Substring(1) + "Help")) + "</info>");
            }
            else
            {
                ToAppend.Append("<info fontsize=\"small\">" + Tools.XmlEncode(NewName) + "</info>");
            }
            ToAppend.Append("<br />");
            // The name attribute keeps the raw name, including any "~", so the name reported
            // through OnNewValue matches what ManagementMenu.SetValue expects.
            ToAppend.Append("<inputchoice fontsize=\"Small\" name=\"" + Tools.XmlEncode(NewName) + "\" Symbol=\"Play\" url=\"xml:Management.ValueEdited\" >");
            // Choices must not be null. An empty array produces an inputchoice with no options.
            for (Int32 i = 0; i < Choices.Length; i++)
            {
                ToAppend.Append("<option>" + Tools.XmlEncode(Choices[i]) + "</option>");
            }
            ToAppend.Append("</inputchoice>");
            ToAppend.Append("</kiosk>");
            MyPage.SetXMLPage("Management.ValueEdit", ToAppend.ToString());
            // Enables the back button on a page with cleared history. MyNavBar_OnBack at position
            // 0 returns to the management menu only when the page URL's host starts with
            // "xml.management.".
            MyNavBar.CanGoBackward(true, true);
            MyPage.Visible = true;
            MyPage.Focus();
        }

        /// <summary>
        /// Values entered on edit pages flow straight back into the management control.
        /// </summary>
        private void MyPage_OnNewValue(String NewName, Object NewValue)
        {
            MyManagementControl.SetValue(NewName, NewValue);
        }

        /// <summary>
        /// Same page layout as the choice editor, but with a text input prefilled with the
        /// XML-encoded current value. Its caption is the display name, which is the localised text
        /// for "~" names.
        /// </summary>
        private void MyManagementControl_OnValueEdit(String NewName, String NewValue)
        {
            MyAttract.Visible = false;
            MyKeyboard.Visible = false;
            MyNavBar.Visible = true;
            MyManagementControl.Visible = false;
            MyPage.ClearHistory();

            StringBuilder ToAppend = new StringBuilder();
            ToAppend.Append("<kiosk>");
            String UsedValue = NewName;
            //Localise name
            if (NewName.StartsWith("~"))
            {
                UsedValue = Language.Get(NewName.Substring(1));
                ToAppend.Append("<title>" + Tools.XmlEncode(Language.Get(NewName.Substring(1))) + "</title>");
            }
            else
            {
                ToAppend.Append("<title>" + Tools.XmlEncode(NewName) + "</title>");
            }
            ToAppend.Append("<br />");
            //Localise help text
            if (NewName.StartsWith("~"))
            {
                ToAppend.Append("<info fontsize=\"small\">" + Tools.XmlEncode(Language.Get(NewName.Substring(1) + "Help")) + "</info>");
            }
            else
            {
                ToAppend.Append("<info fontsize=\"small\">" + Tools.XmlEncode(NewName) + "</info>");
            }
            ToAppend.Append("<br />");
            ToAppend.Append("<inputtext name=\"" + Tools.XmlEncode(NewName) + "\" Symbol=\"Play\" url=\"xml:Management.ValueEdited\" value=\""+Tools.XmlEncode(NewValue)+"\">"+Tools.XmlEncode(UsedValue)+"</inputtext>");
            ToAppend.Append("</kiosk>");
            MyPage.SetXMLPage("Management.ValueEdit", ToAppend.ToString());
            MyNavBar.CanGoBackward(true, true);
            MyPage.Visible = true;
            MyPage.Focus();
        }

        /// <summary>
        /// Handles xml: navigations. The management submit target goes back to the management menu.
        /// Any other name is built by the virtual XMLNavigateRequest, and an exception from it
        /// becomes an exception page instead of escaping the event.
        /// </summary>
        private void MyPage_OnXMLNavigateRequest(String Value)
        {
            System.Console.WriteLine(Value);
            if (Value == "Management.ValueEdited")
            {
                ShowManagementMenu();
            }
            else
            {
                try
                {
                    MyPage.SetXMLPage(Value, XMLNavigateRequest(Value));
                }
                catch (Exception ex)
                {
                    MyPage.ShowExceptionPage(ex, true);
                }
            }
        }

        /// <summary>
        /// Default for any XML page name a subclass does not handle. It first offers CustomError a
        /// localised "PageError" title with a null message, and falls back to a title plus a
        /// "PageInvalid" warning when the result is null or empty.
        /// </summary>
        public virtual String XMLNavigateRequest(String Name)
        {
            String Custom = CustomError(Language.Get("PageError"), null);
            if (String.IsNullOrEmpty(Custom))
            {
                return "<kiosk><title>" + Tools.XmlEncode(Language.Get("PageError")) + "</title><br /><warning>" + Tools.XmlEncode(Language.Get("PageInvalid")) + "</warning></kiosk>";
            }
            else
            {
                return Custom;
            }
        }

        private Boolean Loading
        {
            get
            {
                return MyLoading;
            }
            set
            {
                MyLoading = value;
            }
        }

        public ManagementMenu Management
        {
            get
            {
                return MyManagementControl;
            }
        }

        /// <summary>
        /// Default false. It decides whether the Management Menu item exists and whether the
        /// ordinary PIN opens the management menu or the control panel.
        /// </summary>
        public virtual Boolean ManagementMenu
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The keyboard is hidden through Arrange first, because Arrange shows it whenever
        /// ShowKeyboard and the touch keyboard setting are both on. The management control is
        /// refreshed before it is shown, and back is disabled for this view.
        /// </summary>
        public virtual void ShowManagementMenu()
        {
            if (ShowKeyboard)
            {
                ShowKeyboard = false;
                Arrange();
            }
            MyAttract.Visible = false;
            MyKeyboard.Visible = false;
            MyNavBar.Visible = true;
            MyNavBar.CanGoBackward(false, true);

            MyManagementControl.Refresh();
            MyManagementControl.Visible = true;
            MyPage.Visible = false;
            MyManagementControl.Focus();
        }

        public Boolean ShowAttractLogo
        {
            get
            {
                return MyAttract.ShowLogo;
            }
            set
            {
                MyAttract.ShowLogo = value;
            }
        }

        public Boolean ShowAttractTouchToBegin
        {
            get
            {
                return MyAttract.ShowTouchToBegin;
            }
            set
            {
                MyAttract.ShowTouchToBegin = value;
            }
        }

        public AttractOption AddAttractOption(String NewText, String NewDescription, Bitmap NewImage, AttractOptionTypes NewType)
        {
            return MyAttract.AddOption(NewText, NewDescription, NewImage, NewType);
        }

        /// <summary>
        /// The key source may fire on any thread, so the call is marshalled to the UI thread with
        /// Invoke. Sender must be the key string, because it is cast to String.
        /// </summary>
        private void Key_OnSendKey(Object Sender)
        {
            if (InvokeRequired)
            {
                Invoke(new VString(SendKey), new Object[] { Sender });
            }
            else
            {
                SendKey((String)Sender);
            }
        }

        /// <summary>
        /// Any exception from SendKeys.Send is caught and ignored, so a key that cannot be sent
        /// never reaches the event source.
        /// </summary>
        private void SendKey(String Key)
        {

            try
            {
                System.Windows.Forms.SendKeys.Send(Key);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Ends the loading overlay started from the attract screen and frees its snapshot. It then
        /// copies the page's keyboard needs and recomputes the nav bar buttons from the history
        /// depth.
        /// </summary>
        private void MyPage_OnNavigationComplete(String Value)
        {
            if (Loading)
            {
                Loading = false;

                if (PageImage != null)
                {
                    PageImage.Dispose();
                    PageImage = null;
                }
            }
            // The layout is redone only when the keyboard requirement or its layout changes, because
            // Arrange can pump messages.
            if (ShowKeyboard != MyPage.ShowKeyboard || MyKeyboard.SingleLine != MyPage.ShowSingleLine || MyKeyboard.KeyboardType != MyPage.KeyboardType)
            {
                ShowKeyboard = MyPage.ShowKeyboard;
                MyKeyboard.SingleLine = MyPage.ShowSingleLine;
                MyKeyboard.KeyboardType = MyPage.KeyboardType;
                Arrange();
            }
            // With HistoryPosition 0 and AlwaysShowHome false, both flags are false. Position 2
            // gives true and true. Position 0 with AlwaysShowHome true gives false and true.
            MyNavBar.CanGoBackward(MyPage.HistoryPosition > 0, AlwaysShowHome || MyPage.HistoryPosition > 0);
            OnNavigationComplete(Value);
        }

        /// <summary>
        /// Empty hook, called after each finished navigation once layout and nav bar are updated.
        /// </summary>
        public virtual void OnNavigationComplete(String Url)
        {
        }

        public KeyboardTypes KeyboardType
        {
            get
            {
                return MyPage.KeyboardType;
            }
        }

        private void MyAttract_OnStartUrl(Object Sender, String Value)
        {
            StartUrl(Value);
        }

        private void MyAttract_OnStart(Object Sender)
        {
            Start();
        }

        /// <summary>
        /// Used by attract options that carry a URL. History is cleared first, so back cannot go
        /// past this page.
        /// </summary>
        protected virtual void StartUrl(String NewUrl)
        {
            if (ShowKeyboard)
            {
                ShowKeyboard = false;
                Arrange();
            }
            MyAttract.Visible = false;
            MyKeyboard.Visible = false;
            MyNavBar.Visible = true;
            MyManagementControl.Visible = false;
            MyPage.ClearHistory();
            MyPage.Navigate(NewUrl);
            MyPage.Visible = true;
            MyPage.Focus();
        }

        /// <summary>
        /// Spooler.ClearOld runs before the view switch. The page viewer then loads
        /// AppSettings.HomePage with fresh history.
        /// </summary>
        protected virtual void Start()
        {
            Spooler.ClearOld();
            if (ShowKeyboard)
            {
                ShowKeyboard = false;
                Arrange();
            }
            MyAttract.Visible = false;
            MyKeyboard.Visible = false;
            MyNavBar.Visible = true;
            MyManagementControl.Visible = false;
            MyPage.ClearHistory();
            MyPage.SetPage(AppSettings.HomePage);
            MyPage.Visible = true;
            MyPage.Focus();
        }

        /// <summary>
        /// With Start true, this resets the views and history exactly as Start does before loading
        /// Url. With Start false, it only loads Url into the page viewer and leaves visibility
        /// alone, so a hidden viewer stays hidden.
        /// </summary>
        public void ShowPage(String Url, Boolean Start)
        {
            if (Start)
            {
                if (ShowKeyboard)
                {
                    ShowKeyboard = false;
                    Arrange();
                }
                MyAttract.Visible = false;
                MyKeyboard.Visible = false;
                MyNavBar.Visible = true;
                MyManagementControl.Visible = false;
                MyPage.ClearHistory();
            }
            MyPage.SetPage(Url);
            if (Start)
            {
                MyPage.Visible = true;
                MyPage.Focus();
            }
        }

        /// <summary>
        /// Renders the attract control through ForcePaint into a bitmap sized to the whole form
        /// (Width by Height, not ClientSize). The caller owns the returned bitmap and must dispose
        /// it.
        /// </summary>
        private Bitmap GetPageImage()
        {
            Bitmap ToReturn = new Bitmap(Width, Height);

            Graphics G = Graphics.FromImage(ToReturn);
            PaintEventArgs PaintE = new PaintEventArgs(G, new Rectangle(0, 0, Width, Height));

            MyAttract.ForcePaint(PaintE);
            G.Dispose();
            return ToReturn;
        }

        /// <summary>
        /// From the attract screen, this snapshots it, hides it, sets Loading and pumps messages so
        /// the overlay paints before the caller's slow work starts. Otherwise the page viewer shows
        /// its own loading indicator.
        /// </summary>
        public void ShowLoading()
        {
            if (MyAttract.Visible)
            {
                if (PageImage != null)
                {
                    PageImage.Dispose();
                    PageImage = null;
                }

                PageImage = GetPageImage();
                MyAttract.Visible = false;
                Loading = true;
                Application.DoEvents();
            }
            else
            {
                MyPage.ShowLoading();
            }
        }        

        /// <summary>
        /// First is true only when the page viewer is hidden. Only then are the views reset and the
        /// history cleared; an already visible viewer keeps its history, so the XML page becomes a
        /// new history entry.
        /// </summary>
        public void ShowXMLPage(String UrlName, String NewXml)
        {
            Boolean First = !MyPage.Visible;
            if (First)
            {
                if (ShowKeyboard)
                {
                    ShowKeyboard = false;
                    Arrange();
                }
                MyAttract.Visible = false;
                MyKeyboard.Visible = false;
                MyNavBar.Visible = true;
                MyManagementControl.Visible = false;
                MyPage.ClearHistory();
            }

            MyPage.SetXMLPage(UrlName, NewXml);
            if (First)
            {
                MyPage.Visible = true;
                MyPage.Focus();
            }
        }

        /// <summary>
        /// Refreshes the page viewer and invalidates the form together with all its children, so
        /// everything repaints with the new style.
        /// </summary>
        private void Style_OnStyleChanged(object Sender)
        {
            MyPage.Refresh();

            Invalidate(true);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            //This form does not need background painting. Stop flicker.
        }

        /// <summary>
        /// The last argument tells Style.PaintBackground whether the attract screen is showing.
        /// While loading, the snapshot is drawn at 0.5, then a shadow square offset by ShadowWidth,
        /// an alert square 2 × DefaultBarHeight wide and a clock 1.5 × DefaultBarHeight wide, all
        /// centred. Example: Width 1000 and DefaultBarHeight 50 give a 100-wide square at x 450 and
        /// a 75-wide clock at x 462.5.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Style.PaintBackground(e.Graphics, ClientSize.Width, ClientSize.Height, false, MyAttract != null && MyAttract.Visible);
            if (Loading)
            {
                if (AppSettings.Smoothing)
                {
                    e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
                    e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.AntiAlias;
                }
                //Draw faint original page
                if (PageImage != null)
                {
                    Art.DrawImageDisabled(e.Graphics, PageImage, new Rectangle(0, 0, Width, Height), 0.5f);
                }
                Art.FillRoundRectangle(e.Graphics, Art.ShadowBrush, new Rectangle((Width - (Style.DefaultBarHeight * 2)) / 2 + Style.ShadowWidth, (Height - (Style.DefaultBarHeight * 2)) / 2 + Style.ShadowWidth, Style.DefaultBarHeight * 2, Style.DefaultBarHeight * 2), .2f);
                Art.FillRoundRectangle(e.Graphics, Style.AlertBrush, new Rectangle((Width - (Style.DefaultBarHeight * 2)) / 2, (Height - (Style.DefaultBarHeight * 2)) / 2, Style.DefaultBarHeight * 2, Style.DefaultBarHeight * 2), .2f);

                GraphicsPath GS = Art.GetSymbols(Symbols.Clock, new RectangleF((Width - (Style.DefaultBarHeight * 1.5f)) / 2, (Height - (Style.DefaultBarHeight * 1.5f)) / 2, Style.DefaultBarHeight * 1.5f, Style.DefaultBarHeight * 1.5f));
                e.Graphics.FillPath(Style.AlertTextBrush, GS);
            }
        }

        /// <summary>
        /// A change to the touch keyboard setting can add or remove the keyboard, so the layout is
        /// redone through OnResize and the form repainted.
        /// </summary>
        void AppSettings_OnTouchKeyboardChanged(object Sender)
        {
            OnResize(null);
            Invalidate();
        }

        /// <summary>
        /// Pointer movement counts as activity. While a page is showing it restarts the full
        /// countdown; on the attract screen any running timer is dropped.
        /// </summary>
        void RightClick_OnMove(object sender, EventArgs e)
        {
            if (!MyAttract.Visible)
            {
                StartTimeout();
            }
            else
            {
                if (Timeout != null)
                {
                    Timeout.Dispose();
                    Timeout = null;
                }
            }
        }

        /// <summary>
        /// Replaces any running timer. AppSettings.Timeout is in seconds, so 60 gives a first tick
        /// after 60000 ms and a tick every 10000 ms after that. Zero or less leaves no timer.
        /// </summary>
        public void StartTimeout()
        {
            if (Timeout != null)
            {
                Timeout.Dispose();
                Timeout = null;
            }
            if (AppSettings.Timeout > 0)
            {
                Timeout = new System.Threading.Timer(new TimerCallback(OnTick), null, 1000 * AppSettings.Timeout, 10000);
            }
        }

        /// <summary>
        /// Only a running countdown is rebuilt, and it restarts from the full new duration. With no
        /// timer running, nothing starts until the next activity. A new value of zero stops the
        /// countdown.
        /// </summary>
        void AppSettings_OnTimeoutChanged(object Sender)
        {
            if (Timeout != null)
            {
                Timeout.Dispose();
                Timeout = null;
                if (AppSettings.Timeout > 0)
                {
                    Timeout = new System.Threading.Timer(new TimerCallback(OnTick), null, 1000 * AppSettings.Timeout, 10000);
                }
            }
        }


        /// <summary>
        /// Timer callbacks run on a thread-pool thread, so the exit path is marshalled to the UI
        /// thread. That path disposes the timer, so normally only the first tick returns the kiosk
        /// to the attract screen.
        /// </summary>
        private void OnTick(Object State)
        {
            if (InvokeRequired)
            {
                Invoke(new VEmpty(TSRestart), null);
            }
            else
            {
                TSRestart();
            }
        }

        public Boolean IsAttractVisible
        {
            get
            {
                return MyAttract.Visible;
            }
        }

        private void TSRestart()
        {
            MyNavBar_OnExit(this);
        }

        /// <summary>
        /// Same rule as in the constructor: a locked menu removes the context menu, and an unlocked
        /// one restores SpareMenu.
        /// </summary>
        void AppSettings_OnMenuLockChanged(object Sender)
        {
            if (AppSettings.MenuLock)
            {
                this.ContextMenu = null;
            }
            else
            {
                this.ContextMenu = SpareMenu;
            }
        }

        #region Clean Up

        /// <summary>
        /// Stops the countdown first, so no tick can arrive for a form that is being torn down.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Timeout != null)
                {
                    Timeout.Dispose();
                    Timeout = null;
                }
                MyNavBar.Dispose();
                MyPage.Dispose();
                base.Dispose(disposing);
            }
        }

        void MyNavBar_OnExit(object Sender)
        {
            // The attract screen has nothing to time out from; activity on the next page starts
            // the countdown again.
            if (Timeout != null)
            {
                Timeout.Dispose();
                Timeout = null;
            }
            // Hides every view except the attract screen, then pumps messages so the attract
            // screen paints before the page is emptied. After that it clears the page and its
            // input values, moves focus to the form and raises OnAttractVisible.
            Spooler.ClearOld();
            MyKeyboard.Visible = false;
            MyNavBar.Visible = false;
            MyPage.Visible = false;
            MyManagementControl.Visible = false;
            MyAttract.Visible = true;
            Application.DoEvents();
            MyPage.Clear();
            MyPage.ClearInputValues();
            base.Focus();
            if (AttractVisibleHandlers != null)
            {
                AttractVisibleHandlers(this);
            }
        }

        #endregion

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
        }

        void MyNavBar_OnPrinter(object Sender)
        {
        }

        /// <summary>
        /// Loads the search page on top of the current history, so back returns to the previous
        /// page.
        /// </summary>
        void MyNavBar_OnSearch(object Sender)
        {
            MyPage.SetPage(AppSettings.SearchPage);
        }

        /// <summary>
        /// History is cleared before GoHome, so back is not offered from the home page.
        /// </summary>
        void MyNavBar_OnHome(object Sender)
        {
            MyPage.ClearHistory();
            GoHome();
        }
        /// <summary>
        /// Default loads AppSettings.HomePage. Overrides change what the home button shows.
        /// </summary>
        public virtual void GoHome()
        {
            MyPage.SetPage(AppSettings.HomePage);
        }


        void MyNavBar_OnFwd(object Sender)
        {
        }


        /// <summary>
        /// At the start of history, back does nothing unless the page URL's host starts with
        /// "xml.management.", in which case the management menu is shown. Otherwise the page viewer
        /// steps back one entry.
        /// </summary>
        void MyNavBar_OnBack(object Sender)
        {
            if (MyPage.HistoryPosition == 0)
            {
                if (MyPage.Url.Host.StartsWith("xml.management."))
                {
                    ShowManagementMenu();
                }
            }
            else
            {
                MyPage.GoBack();
            }
        }

        /// <summary>
        /// With ManagementMenu on, the PIN opens the management menu. Otherwise the countdown is
        /// stopped so it cannot fire during the modal control panel, the cursor is shown for it and
        /// updated after it closes. The base handler runs in both cases.
        /// </summary>
        public override void OnCorrectPin()
        {
            if (ManagementMenu)
            {
                ShowManagementMenu();
            }
            else
            {
                if (Timeout != null)
                {
                    Timeout.Dispose();
                    Timeout = null;
                }
                ShowCursor(true);
                MyControlPanel.ShowDialog();
                UpdateCursor();
            }
            base.OnCorrectPin();
        }

        /// <summary>
        /// The security PIN opens the control panel only when ManagementMenu is on, with the same
        /// timer and cursor handling. In every case it then runs the base handler.
        /// </summary>
        public override void OnCorrectSecurityPin()
        {
            if (ManagementMenu)
            {
                if (Timeout != null)
                {
                    Timeout.Dispose();
                    Timeout = null;
                }
                ShowCursor(true);
                MyControlPanel.ShowDialog();
                UpdateCursor();
            }
            base.OnCorrectSecurityPin();
        }

        /// <summary>
        /// The countdown stops before the base handler and the action run. Items are matched by
        /// their exact caption, so renaming a menu item breaks its case here. The countdown
        /// restarts afterwards only if a page is still showing.
        /// </summary>
        public override void OnMenuPress(object Sender, EventArgs e)
        {
            if (Timeout != null)
            {
                Timeout.Dispose();
                Timeout = null;
            }
            base.OnMenuPress(Sender, e);

            switch (((MenuItem)Sender).Text)
            {
                case "Auto Update":
                    {
                        AutoUpdate.Checked = !AutoUpdate.Checked;
                        AppSettings.AutoUpdate = AutoUpdate.Checked;
                    }
                    break;
                case "Management Menu":
                    {
                        ShowManagementMenu();
                    }
                    break;
                case "Refresh Products":
                    {
                        try
                        {
                            // ContentFolder is joined by plain concatenation, so it has to end
                            // with a path separator. The cache folder is deleted recursively,
                            // product data is cleared and the attract screen is refreshed before
                            // returning to it. Any failure is reported through Errors.AddError.
                            if (System.IO.Directory.Exists(AppSettings.ContentFolder + "ProductCache"))
                            {
                                System.IO.Directory.Delete(AppSettings.ContentFolder + "ProductCache", true);
                            }
                            Data.ProductDatabases.Clear();
                            RefreshAttract();
                            Exit();
                        }
                        catch (Exception ex)
                        {
                            Errors.AddError("Refresh Products", ex.ToString(), true);
                        }
                    } break;
            }
            if (!MyAttract.Visible)
            {
                StartTimeout();
            }
        }

        /// <summary>
        /// Arrange runs before the base handler, so the children already have their new bounds when
        /// Resize subscribers run.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            Arrange();
            base.OnResize(e);
        }

        /// <summary>
        /// The nav bar is 15% and the keyboard 40% of the smaller client dimension. For 1920×1080
        /// with DefaultMargin 20, NavHeight is 162 and the page height is 466 with the keyboard
        /// (1080 − 162 − 432 − 20) or 908 without it (1080 − 162 − 10). The keyboard then starts at
        /// 638 and ends at 1070.
        /// </summary>
        private void Arrange()
        {
            Int32 NavHeight = (Int32)(Math.Min(ClientSize.Width, ClientSize.Height) * 0.15);
            if (MyAttract != null)
            {
                MyAttract.Bounds = new Rectangle(0, 0, ClientSize.Width, ClientSize.Height);
            }

            MyNavBar.Bounds = new Rectangle(0, 0, ClientSize.Width, NavHeight);
            if (ShowKeyboard && AppSettings.TouchKeyboard)
            {
                Int32 KeyboardHeight = (Int32)(Math.Min(ClientSize.Width, ClientSize.Height) * 0.4);
                // The old bounds are kept so messages are pumped only when the page actually
                // changed size.
                Rectangle R = MyPage.Bounds;
                MyPage.Bounds = new Rectangle(Style.DefaultMargin / 2, NavHeight, ClientSize.Width - Style.DefaultMargin, ClientSize.Height - NavHeight - KeyboardHeight - Style.DefaultMargin);
                MyKeyboard.Bounds = new Rectangle(Style.DefaultMargin / 2, MyPage.Bottom + Style.DefaultMargin / 2, ClientSize.Width - Style.DefaultMargin, KeyboardHeight);
                MyKeyboard.Visible = true;
                if (MyPage.Bounds != R)
                {
                    Application.DoEvents();
                }
            }
            else
            {
                MyKeyboard.Visible = false;
                MyPage.Bounds = new Rectangle(Style.DefaultMargin / 2, NavHeight, ClientSize.Width - Style.DefaultMargin, ClientSize.Height - NavHeight - Style.DefaultMargin / 2);
            }
            // The management control always takes the no-keyboard page area, because
            // ShowManagementMenu turns the keyboard off before showing it.
            MyManagementControl.Bounds = new Rectangle(Style.DefaultMargin / 2, NavHeight, ClientSize.Width - Style.DefaultMargin, ClientSize.Height - NavHeight - Style.DefaultMargin / 2);
        }

        #endregion
    }
}
