/*
 * Serves as the code-behind of the main window. Once the window has loaded, it creates the five
 * helper objects and starts them, then runs the saved-settings and launch steps. It animates three
 * overlays in and out: the settings grid, a command list page and a tile editor. A shared
 * `_animationPlayed` flag blocks a new transition while one is still running. Opening a command
 * type records `_currentCommandType` and its colour, and rebuilds one tile per command from
 * `ProgramSettingsClass.CurrentCommands`. The tile editor reads that type to load, save or delete
 * a command, and keeps `ProgramSettingsClass.AllKeysDictionary` in step with each command's
 * activation words. A tray icon takes over window closing, so the window is only hidden until an
 * explicit exit.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Navigation;
using System.Windows.Threading;
using Brushes = System.Windows.Media.Brushes;
using ContextMenu = System.Windows.Forms.ContextMenu;
using CursorsWPF = System.Windows.Input.Cursors;
using Icon = System.Drawing.Icon;
using Image = System.Windows.Controls.Image;
using MenuItem = System.Windows.Controls.MenuItem;
using MessageBox = System.Windows.MessageBox;
using Orientation = System.Windows.Controls.Orientation;
using Point = System.Windows.Point;
using Timer = System.Timers.Timer;
using BoberMate;

namespace BoberMate
{
    public partial class MainWindow : Window
    {
        /// <summary>
        /// These helpers are assigned in `MainWindow_ContentRendered`, so they stay null until the
        /// `Loaded` event has run. The settings text handlers test `ProgramSettingsClass` for null
        /// because their `TextChanged` events can fire before then. Other handlers dereference it
        /// directly and rely on the user acting only after load.
        /// </summary>
        public LaunchProgramClass LaunchProgramClass;
        public AssistantWork AssistantStateManagementClass;
        public ProgramSettingsClass ProgramSettingsClass;
        public AutoStartTaskClass AutoStartTaskClass;
        public CommandClass CommandClass;

        // Для проигрывания анимации
        private bool _animationPlayed = false;
        /// <summary>
        /// `_animationPlayed` is true while any overlay transition runs, and most click handlers
        /// return early while it is set. `_cancelHeaderAnimation` is kept by
        /// `VisibilityChangedHandler`. It is true while the command list or tile editor is visible,
        /// because those pages have already shifted `MainPageTitle`, and the settings handlers then
        /// skip their own title slide.
        /// </summary>
        private bool _cancelHeaderAnimation = false;

        // Для настройки команд
        private Dictionary<int, (string commandName, ConstClass.CommandType commandType)> _allCommandButtons = new Dictionary<int, (string commandName, ConstClass.CommandType commandType)>();
        /// <summary>
        /// `_allCommandButtons` maps each tile button's `GetHashCode()` to its command name and
        /// type, and `TileButton_Click` finds the name again from the sender's hash. The key 0 is
        /// never looked up, because `LoadTilePageVoid` treats 0 as "new command".
        /// `_currentCommandType` and `_currentCommandColorCode` are set only by
        /// `LaunchCommandSettingsPage`, and the tile editor's load, save and delete steps all
        /// switch on the type.
        /// </summary>
        private ConstClass.CommandType _currentCommandType;
        private string _currentCommandColorCode;

        // Для настройки плиток с активационными словами и путями 
        private List<TextBox> _allActivationWordsTextBox = new List<TextBox>();
        /// <summary>
        /// Both lists hold the same `TextBox` objects as the children of
        /// `TileActivationWordsWrapPanel` and `TilePathsWrapPanel`. Every add or remove therefore
        /// touches the list and the panel together. `LoadTilePageVoid` replaces both lists each
        /// time the editor opens.
        /// </summary>
        private List<TextBox> _allPathsTextBoxes = new List<TextBox>();

        /// <summary>
        /// The tray icon is created in the constructor. The text of its context-menu item 0 also
        /// serves as the record of whether the window is currently hidden to the tray.
        /// </summary>
        public System.Windows.Forms.NotifyIcon TrayIcon;

        // Для отслеживания координат мыши
        private DispatcherTimer _updateTimer;
        /// <summary>
        /// Both fields are used only by the cursor-coordinate popup. `_updateTimer` is null until
        /// `SwitchingTracking` first starts tracking.
        /// </summary>
        private bool _isTracking;

        /// <summary>
        /// The tray icon is built before any helper object exists, so it is present from
        /// construction. The helpers themselves wait for the `Loaded` event.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // Besides building the icon and its menu, this call subscribes `MainWindow_Closing`,
            // which turns every close request into hiding the window.
            InitializeTrey();
            // Despite its name, the handler runs on `Loaded`. By then the button templates are
            // applied, which `Template.FindName` needs in order to return the parts it looks up.
            Loaded += MainWindow_ContentRendered;

            // Both overlays share one handler, so `_cancelHeaderAnimation` is recomputed whenever
            // either of them appears or disappears.
            CommandSettingsGrid.IsVisibleChanged += VisibilityChangedHandler;
            TileSettingsGrid.IsVisibleChanged += VisibilityChangedHandler;
        }
        #region Инициализация программы
        /// <summary>
        /// All five helpers are constructed first and then started in a fixed order. After that,
        /// the saved settings are loaded and the launch step runs. A second `Loaded` event would
        /// create and start a fresh set of helpers, replacing the previous references.
        /// </summary>
        private void MainWindow_ContentRendered(object sender, EventArgs e)
        {
            // The assistant helper receives the border and text block found inside
            // `SwitchAssistantButton`'s template. `FindName` returns null for a missing part, and
            // the `as` casts also give null on a type mismatch.
            LaunchProgramClass = new LaunchProgramClass();

            // Инициализация и присвоение кнопки переключения состояния ассистента
            AssistantStateManagementClass = new AssistantWork
            {
                SwitchControlButtonBorder = SwitchAssistantButton.Template.FindName("SwitchAssistantButtonBorder", SwitchAssistantButton) as Border,
                SwitchControlButtonTextBlock = SwitchAssistantButton.Template.FindName("SwitchAssistantButtonText", SwitchAssistantButton) as TextBlock
            };

            ProgramSettingsClass = new ProgramSettingsClass();
            AutoStartTaskClass = new AutoStartTaskClass();
            CommandClass = new CommandClass();

            // Every helper field is assigned before the first `Start` call, so no `Start` can see
            // a later field still null.
            LaunchProgramClass.Start();
            AssistantStateManagementClass.Start();
            ProgramSettingsClass.Start();
            AutoStartTaskClass.Start();
            CommandClass.Start();

            // загружаем сохранённые настройки
            EventManager.LoadSettingsVoid();
            // Settings are loaded before the launch step, so the launch runs with the stored
            // values.
            EventManager.LaunchProgram();
        }
        #endregion

        #region Переключатели
        /// <summary>
        /// The defaulted parameters let other code open settings without event arguments. The
        /// handler does nothing while an animation runs, and it opens the grid only when it is
        /// `Hidden`. `CloseAllDropDownLists` is attached to the window's preview mouse-up here and
        /// detached in `SettingsReturnButton_Click`.
        /// </summary>
        public void SettingsButton_Click(object sender = null, RoutedEventArgs e = null)
        {
            if (!_animationPlayed)
            {
                PreviewMouseLeftButtonUp += CloseAllDropDownLists;
                float animationDuration = 0.2f;
                if (SettingsGrid.Visibility == Visibility.Hidden)
                {
                    _animationPlayed = true;
                    // The grid is made visible before its opacity animates from 0 to 1 over 0.2 s.
                    // Without this, the fade would run on an element that is not drawn.
                    SettingsGrid.Visibility = Visibility.Visible;

                    DoubleAnimation showSettings = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                    };
                    // Three animations of equal length each set and clear the shared flag.
                    // Whichever finishes first clears it, and because the lengths match, the
                    // others end at the same moment.
                    showSettings.Completed += (s, args) =>
                    {
                        _animationPlayed = false;
                    };

                    SettingsGrid.BeginAnimation(OpacityProperty, showSettings);

                    _animationPlayed = true;
                    // When a command page is showing, the header already sits shifted and is left
                    // alone. Otherwise `MainPageTitle` slides 26 px right while `SettingsTitle`
                    // enters from -26 to 0, both with quadratic ease.
                    if (_cancelHeaderAnimation == false)
                    {
                        // A fresh `TranslateTransform` each time makes every slide start from the
                        // stated `From` value rather than any held position.
                        TranslateTransform translateMainTitle = new TranslateTransform();
                        MainPageTitle.RenderTransform = translateMainTitle;

                        DoubleAnimation moveMainTitle = new DoubleAnimation
                        {
                            From = 0,
                            To = 26,
                            Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                        };
                        moveMainTitle.Completed += (s, args) =>
                        {
                            _animationPlayed = false;
                        };

                        translateMainTitle.BeginAnimation(TranslateTransform.XProperty, moveMainTitle);

                        _animationPlayed = true;
                        TranslateTransform translateSettingsTitle = new TranslateTransform();
                        SettingsTitle.RenderTransform = translateSettingsTitle;

                        DoubleAnimation moveSettingsTitle = new DoubleAnimation
                        {
                            From = -26,
                            To = 0,
                            Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                        };
                        moveSettingsTitle.Completed += (s, args) =>
                        {
                            _animationPlayed = false;
                        };

                        translateSettingsTitle.BeginAnimation(TranslateTransform.XProperty, moveSettingsTitle);
                    }
                }
            }
        }
        /// <summary>
        /// This reverses `SettingsButton_Click`: the drop-down watcher is detached, the grid fades
        /// from 1 to 0, and the titles slide back, unless a command page holds the header.
        /// </summary>
        private void SettingsReturnButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                PreviewMouseLeftButtonUp -= CloseAllDropDownLists;
                float animationDuration = 0.2f;
                if (SettingsGrid.Visibility == Visibility.Visible)
                {
                    _animationPlayed = true;
                    DoubleAnimation hideSettings = new DoubleAnimation
                    {
                        From = 1,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                    };
                    // The grid switches to `Hidden` only after the fade ends, so it stays on
                    // screen while fading. The opacity animation's held end value of 0 stays until
                    // the next show replaces it.
                    hideSettings.Completed += (s, args) =>
                    {
                        SettingsGrid.Visibility = Visibility.Hidden;
                        _animationPlayed = false;
                    };

                    SettingsGrid.BeginAnimation(OpacityProperty, hideSettings);

                    _animationPlayed = true;
                    if (_cancelHeaderAnimation == false)
                    {
                        TranslateTransform translateMainTitle = new TranslateTransform();
                        MainPageTitle.RenderTransform = translateMainTitle;

                        DoubleAnimation moveMainTitle = new DoubleAnimation
                        {
                            From = 26,
                            To = 0,
                            Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                        };
                        moveMainTitle.Completed += (s, args) =>
                        {
                            _animationPlayed = false;
                        };

                        translateMainTitle.BeginAnimation(TranslateTransform.XProperty, moveMainTitle);

                        _animationPlayed = true;
                        TranslateTransform translateSettingsTitle = new TranslateTransform();
                        SettingsTitle.RenderTransform = translateSettingsTitle;

                        DoubleAnimation moveSettingsTitle = new DoubleAnimation
                        {
                            From = 0,
                            To = -26,
                            Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                            EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                        };
                        // Clearing the animation and setting `X` back to 0 lets the settings title
                        // stay hidden by the grid instead of being held at -26. The next open
                        // animates it in from -26 again anyway.
                        moveSettingsTitle.Completed += (s, args) =>
                        {
                            translateSettingsTitle.BeginAnimation(TranslateTransform.XProperty, null);
                            translateSettingsTitle.X = 0;
                            _animationPlayed = false;
                        };

                        translateSettingsTitle.BeginAnimation(TranslateTransform.XProperty, moveSettingsTitle);
                    }
                }
            }
        }

        #endregion

        #region События
        /// <summary>
        /// A value is stored only when the whole text parses as an `int` that is 0 or more. "-1",
        /// "44.1" or an empty box instead shake the box and flash it red, and the previously stored
        /// rate stays. The null test covers `TextChanged` events raised before `Loaded` has created
        /// the settings helper.
        /// </summary>
        private void SampleRateText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ProgramSettingsClass != null)
            {
                if (int.TryParse(SampleRateText.Text, out int value) && value >= 0)
                {
                    ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate = value;
                }
                else
                {
                    ShakeElement(sender as UIElement);
                    TextBoxErrorColor(sender as TextBox);
                }
            }
        }

        /// <summary>
        /// Channel count follows the same rule as the sample rate: for example, "2" is stored,
        /// while "two" or "-2" leaves the old value and flashes the box.
        /// </summary>
        private void ChannelsText_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ProgramSettingsClass != null)
            {
                if (int.TryParse(ChannelsText.Text, out int value) && value >= 0)
                {
                    ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels = value;
                }
                else
                {
                    ShakeElement(sender as UIElement);
                    TextBoxErrorColor(sender as TextBox);
                }
            }
        }

        /// <summary>
        /// The bound is inclusive on both ends: "0" and "100" are stored, while "101" and "-5" are
        /// rejected with the shake and red flash.
        /// </summary>
        private void PercentageOfCompliance_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (ProgramSettingsClass != null)
            {
                if (int.TryParse(PercentageOfCompliance.Text, out int value) && value >= 0 && value <= 100)
                {
                    ProgramSettingsClass.CurrentSettings.RequiredPercentageOfCompliance = value;
                }
                else
                {
                    ShakeElement(sender as UIElement);
                    TextBoxErrorColor(sender as TextBox);
                }
            }
        }

        /// <summary>
        /// The stored flag is copied from the box's current state rather than assumed true, so it
        /// matches the box whichever way it changed.
        /// </summary>
        private void AutoStartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            ProgramSettingsClass.CurrentSettings.AutoStartAssistant = AutoStartCheckBox.IsChecked.Value;
        }

        /// <summary>
        /// Comparing with `== true` means an indeterminate (null) state takes the delete branch,
        /// the same as unchecked.
        /// </summary>
        private void ExeAutoStartCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            if (ExeAutoStartCheckBox.IsChecked == true)
                EventManager.CreateTaskVoid();
            else
                EventManager.DeleteTaskVoid();
        }

        /// <summary>
        /// Web links open through the shell. Any other scheme opens only when the sender is the
        /// `Hyperlink` named "email". Other links are left unhandled, and any exception from
        /// starting the process is swallowed, so a failed launch does not reach the window.
        /// </summary>
        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            try
            {
                if (e.Uri.Scheme == Uri.UriSchemeHttp || e.Uri.Scheme == Uri.UriSchemeHttps)
                {
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                    e.Handled = true;
                }
                else if (sender is Hyperlink hyperlink && hyperlink.Name == "email")
                {
                    Process.Start(new ProcessStartInfo(e.Uri.AbsoluteUri) { UseShellExecute = true });
                    e.Handled = true;
                }
            }
            catch {}
        }
        #endregion

        #region Панель выбора
        /// <summary>
        /// Each option in the voice drop-down is a `Button` whose `Content` is a `TextBlock`. Its
        /// text becomes the header button's caption, and a trimmed copy is stored in settings. The
        /// panel hides even when the content is not a `TextBlock`.
        /// </summary>
        public void RussianVoicePanelButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content is TextBlock textBlock)
            {
                RussianVoiceButton.Content = textBlock.Text;
                ProgramSettingsClass.CurrentSettings.RussianVoice = textBlock.Text.Trim();
            }
            RussianVoicePanelBorder.Visibility = Visibility.Hidden;
        }

        /// <summary>
        /// Opening uses `Visible` and closing uses `Collapsed`. Picking an option leaves the panel
        /// `Hidden`, which also counts as closed, so the next click opens it.
        /// </summary>
        private void RussianVoiceButton_Click(object sender, RoutedEventArgs e)
        {
            RussianVoicePanelBorder.Visibility = (RussianVoicePanelBorder.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Same flow as the Russian voice option, but writing `EnglishVoice`.
        /// </summary>
        public void EnglishVoicePanelButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content is TextBlock textBlock)
            {
                EnglishVoiceButton.Content = textBlock.Text;
                ProgramSettingsClass.CurrentSettings.EnglishVoice = textBlock.Text.Trim();
            }
            EnglishVoicePanelBorder.Visibility = Visibility.Hidden;
        }

        private void EnglishVoiceButton_Click(object sender, RoutedEventArgs e)
        {
            EnglishVoicePanelBorder.Visibility = (EnglishVoicePanelBorder.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// The trimmed caption must be a key of `MicrophoneDictionary`, because the indexer is used
        /// rather than a lookup that tolerates a missing key. Settings change only when the entry
        /// is non-null and differs by name from the current microphone. Re-picking the same device
        /// therefore keeps its edited rate and channels.
        /// </summary>
        public void MicrophonePanelButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content is TextBlock textBlock)
            {
                MicrophoneButton.Content = textBlock.Text;
            }
            MicrophonePanelBorder.Visibility = Visibility.Hidden;

            if (ProgramSettingsClass.MicrophoneDictionary[MicrophoneButton.Content.ToString().Trim()] != null 
                && ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Name != MicrophoneButton.Content.ToString().Trim()) 
            {
                ProgramSettingsClass.CurrentSettings.SelectedMicrophone = ProgramSettingsClass.MicrophoneDictionary[MicrophoneButton.Content.ToString().Trim()];
                // Writing the box fires `SampleRateText_TextChanged`, which parses the text and
                // stores the same rate back into the selected microphone. Channels are then reset
                // to 2, both on screen and in the model.
                SampleRateText.Text = ProgramSettingsClass.CurrentSettings.SelectedMicrophone.SampleRate.ToString();
                ChannelsText.Text = "2";
                ProgramSettingsClass.CurrentSettings.SelectedMicrophone.Channels = 2;
            }
        }

        private void MicrophoneButton_Click(object sender, RoutedEventArgs e)
        {
            MicrophonePanelBorder.Visibility = (MicrophonePanelBorder.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// Same flow as the voice options, storing the trimmed text as `ModelPath`.
        /// </summary>
        public void ModelPathPanelButton_Click(object sender, RoutedEventArgs e)
        {
            if ((sender as Button).Content is TextBlock textBlock)
            {
                ModelPathButton.Content = textBlock.Text;
                ProgramSettingsClass.CurrentSettings.ModelPath = textBlock.Text.Trim();
            }
            ModelPathPanelBorder.Visibility = Visibility.Hidden;
        }

        private void ModelPathButton_Click(object sender, RoutedEventArgs e)
        {
            ModelPathPanelBorder.Visibility = (ModelPathPanelBorder.Visibility == Visibility.Visible) ? Visibility.Collapsed : Visibility.Visible;
        }

        /// <summary>
        /// This is attached to the window's preview mouse-up only while settings are open, so it
        /// sees every left-button release before the controls handle it. The drop-down toggle
        /// handlers therefore act after it on the same release.
        /// </summary>
        private void CloseAllDropDownLists(object sender, MouseButtonEventArgs e)
        {
            List<Border> dropDownLists = new List<Border>
            {
                RussianVoicePanelBorder,
                EnglishVoicePanelBorder,
                MicrophonePanelBorder,
                ModelPathPanelBorder
            };

            // A release on anything other than a `Border` hides all four panels. A release on a
            // `Border` keeps only the panel that is that exact `Border` visible and collapses the
            // rest, so a release on a panel's own background leaves it open.
            if (!(e.OriginalSource is Border))
            {
                foreach (Border element in dropDownLists)
                {
                    element.Visibility = Visibility.Hidden;
                }
                return;
            }
            else
            {
                foreach (Border element in dropDownLists)
                {
                    element.Visibility = (element == (Border)e.OriginalSource) ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }
        #endregion

        #region Переходы кнопок
        /// <summary>
        /// Each command-type button opens the same list page, passing its `CommandType` and the
        /// `#RRGGBB` string used as that page's tile background.
        /// </summary>
        private void LaunchButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Launch, "#FF7474");
        }

        private void CoinButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Coin, "#5EB4E9");
        }

        private void CubeButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Cube, "#FFA56D");
        }

        private void TranslateButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Translate, "#D97ADE");
        }

        private void ReadTheTextButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.ReadTheText, "#878992");
        }

        private void PauseButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Pause, "#8B9EFF");
        }
        private void CalculateButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.Calculate, "#5ECD89");
        }
        private void CodeCommandButton_Click(object sender, RoutedEventArgs e)
        {
            LaunchCommandSettingsPage(ConstClass.CommandType.CodeCommand, "#B978FF");
        }
        #endregion

        #region Нижний левый блок ассистента
        /// <summary>
        /// Both message boxes jump to the end on every change, so the newest text stays in view.
        /// </summary>
        private void VoiceAssistantMessageText_TextChanged(object sender, TextChangedEventArgs e)
        {
            VoiceAssistantMessageText.ScrollToEnd();
        }

        private void VoiceAssistantLogText_TextChanged(object sender, TextChangedEventArgs e)
        {
            VoiceAssistantLogText.ScrollToEnd();
        }

        /// <summary>
        /// `SwitchAssistantButton_Click` passes the click straight on to
        /// `EventManager.SwitchOperatingModeVoid` and does nothing else.
        /// </summary>
        private void SwitchAssistantButton_Click(object sender, RoutedEventArgs e)
        {
            EventManager.SwitchOperatingModeVoid();
        }

        /// <summary>
        /// `LogButton_Click` toggles the assistant panel between two positions over 0.7 s, rotating
        /// the arrow image and swapping the button caption. Only the slide's completion clears
        /// `_animationPlayed`; the rotation has the same length.
        /// </summary>
        private void LogButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                _animationPlayed = true;

                // `TransformToAncestor` includes render transforms, so the position reflects
                // earlier slides. At Y = -434 the panel slides down 378 px, after which it reads
                // -56, and the next click takes the slide-up branch.
                Point absolutePosition = AssistentGrid.TransformToAncestor(this).Transform(new Point(0, 0));
                if (absolutePosition.Y == -434)
                {
                    TranslateTransform translateAssistentGrid = new TranslateTransform();
                    AssistentGrid.RenderTransform = translateAssistentGrid;

                    DoubleAnimation translateAssistentGridAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 378,
                        Duration = new Duration(TimeSpan.FromSeconds(0.7)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };

                    translateAssistentGridAnimation.Completed += (s, args) =>
                    {
                        _animationPlayed = false;
                    };

                    translateAssistentGrid.BeginAnimation(TranslateTransform.YProperty, translateAssistentGridAnimation);


                    // The pivot at (0.5, 0.5) spins the image around its centre. From 0 to 180
                    // degrees turns the arrow over, and the other branch turns it back.
                    RotateTransform rotateTransform = new RotateTransform();
                    LogButtonImage.RenderTransform = rotateTransform;
                    LogButtonImage.RenderTransformOrigin = new Point(0.5, 0.5); // Устанавливаем центр вращения

                    DoubleAnimation rotateAnimation = new DoubleAnimation
                    {
                        From = 0,
                        To = 180,
                        Duration = new Duration(TimeSpan.FromSeconds(0.7)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

                    LogButtonText.Text = "Текущее сообщение";
                }
                else
                {
                    TranslateTransform translateAssistentGrid = new TranslateTransform();
                    AssistentGrid.RenderTransform = translateAssistentGrid;

                    DoubleAnimation translateAssistentGridAnimation = new DoubleAnimation
                    {
                        From = 378,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(0.7)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    
                    translateAssistentGridAnimation.Completed += (s, args) =>
                    {
                        _animationPlayed = false;
                    };

                    translateAssistentGrid.BeginAnimation(TranslateTransform.YProperty, translateAssistentGridAnimation);


                    RotateTransform rotateTransform = new RotateTransform();
                    LogButtonImage.RenderTransform = rotateTransform;
                    LogButtonImage.RenderTransformOrigin = new Point(0.5, 0.5); // Устанавливаем центр вращения

                    DoubleAnimation rotateAnimation = new DoubleAnimation
                    {
                        From = 180,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(0.7)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    rotateTransform.BeginAnimation(RotateTransform.AngleProperty, rotateAnimation);

                    LogButtonText.Text = "История сообщений";
                }
            }
        }
        #endregion

        #region Страница драг-н-дропа
        /// <summary>
        /// Fades the command list out, then hides it, and slides `MainPageTitle` back from 26 to 0.
        /// This path does not consult `_cancelHeaderAnimation`, because the list page always owns
        /// the shifted header while it is visible.
        /// </summary>
        private void CommandSettingsReturnButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                float animationDuration = 0.2f;
                if (CommandSettingsGrid.Visibility == Visibility.Visible)
                {
                    _animationPlayed = true;

                    DoubleAnimation hideSettings = new DoubleAnimation
                    {
                        From = 1,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                    };
                    hideSettings.Completed += (s, args) =>
                    {
                        CommandSettingsGrid.Visibility = Visibility.Hidden;
                        _animationPlayed = false;
                    };

                    CommandSettingsGrid.BeginAnimation(OpacityProperty, hideSettings);
                    
                    _animationPlayed = true;
                    TranslateTransform translateMainTitle = new TranslateTransform();
                    MainPageTitle.RenderTransform = translateMainTitle;

                    DoubleAnimation moveMainTitle = new DoubleAnimation
                    {
                        From = 26,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    moveMainTitle.Completed += (s, args) =>
                    {
                        _animationPlayed = false;
                    };

                    translateMainTitle.BeginAnimation(TranslateTransform.XProperty, moveMainTitle);

                    _animationPlayed = true;
                    TranslateTransform translateCommandSettingsPathText = new TranslateTransform();
                    CommandSettingsPathText.RenderTransform = translateCommandSettingsPathText;

                    // The path text is left at -26 after leaving. `LaunchCommandSettingsPage`
                    // always animates it from -26 when the page opens again.
                    DoubleAnimation moveCommandSettingsPathText = new DoubleAnimation
                    {
                        From = 0,
                        To = -26,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    moveCommandSettingsPathText.Completed += (s, args) =>
                    {
                        _animationPlayed = false;
                    };

                    translateCommandSettingsPathText.BeginAnimation(TranslateTransform.XProperty, moveCommandSettingsPathText);
                }
            }
        }

        /// <summary>
        /// Hash 0 asks `LoadTilePageVoid` for an empty editor with a free "Новая команда" name.
        /// </summary>
        private void AddCommandButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                LoadTilePageVoid();
            }
        }
        /// <summary>
        /// Rebuilds the tile grid for a command type, and fades the page in when it was hidden. It
        /// is also called after a save or delete, and after its own fade-in, to refresh the tiles.
        /// The page stays visible in those cases, so only the tiles are rebuilt.
        /// </summary>
        private void LaunchCommandSettingsPage(ConstClass.CommandType commandType, string colorCode)
        {
            if (!_animationPlayed)
            {
                _currentCommandType = commandType;
                _currentCommandColorCode = colorCode;
                // The tiles are recreated below, so the old hash-to-name entries would point at
                // buttons no longer on the page.
                _allCommandButtons.Clear();

                CommandWordWrapPanel.Children.Clear();

                List<string> commandNamesList = new List<string>();
                // An unmatched type leaves the list empty and the path text unchanged, so the
                // empty-folder message shows.
                switch (_currentCommandType)
                {
                    case ConstClass.CommandType.Coin:
                        CommandSettingsPathText.Text = "Монетка";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.Cube:
                        CommandSettingsPathText.Text = "Кубик";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.Translate:
                        CommandSettingsPathText.Text = "Перевод";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.ReadTheText:
                        CommandSettingsPathText.Text = "Зачитывание";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.Pause:
                        CommandSettingsPathText.Text = "Пауза";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.Calculate:
                        CommandSettingsPathText.Text = "Калькулятор";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.Launch:
                        CommandSettingsPathText.Text = "Запуск";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.Keys.ToList();
                        break;
                    case ConstClass.CommandType.CodeCommand:
                        CommandSettingsPathText.Text = "Кодовые команды";
                        commandNamesList = ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.Keys.ToList();
                        break;
                }

                if (commandNamesList.Count > 0)
                {
                    CommandSettingsEmptyFolderText.Visibility = Visibility.Hidden;
                    foreach (string commandName in commandNamesList)
                    {
                        // Each command name gets a fixed 119 × 84 button. Its click opens the tile
                        // editor for that name.
                        Button button = new Button
                        {
                            Width = 119,
                            Height = 84,
                            Cursor = CursorsWPF.Hand
                        };
                        button.Click += TileButton_Click;


                        // The template is built in code: a border with radius 17 in the page
                        // colour, holding a grid whose text block shows the name at the bottom
                        // left. The text wraps and is cut with an ellipsis. `ColorConverter`
                        // parses the colour string, and every caller here passes a valid `#RRGGBB`
                        // code.
                        ControlTemplate template = new ControlTemplate(typeof(Button));
                        FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border));
                        borderFactory.SetValue(Border.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString(_currentCommandColorCode)));
                        borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(17));

                        FrameworkElementFactory textBlockFactory = new FrameworkElementFactory(typeof(TextBlock));
                        textBlockFactory.SetValue(TextBlock.TextTrimmingProperty, TextTrimming.CharacterEllipsis);
                        textBlockFactory.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
                        textBlockFactory.SetValue(TextBlock.TextProperty, commandName);
                        textBlockFactory.SetValue(TextBlock.HorizontalAlignmentProperty, HorizontalAlignment.Left);
                        textBlockFactory.SetValue(TextBlock.VerticalAlignmentProperty, VerticalAlignment.Bottom);
                        textBlockFactory.SetValue(TextBlock.FontSizeProperty, 13.0);
                        textBlockFactory.SetValue(TextBlock.MarginProperty, new Thickness(12, 0, 12, 9));
                        textBlockFactory.SetValue(TextBlock.ForegroundProperty, Brushes.White);
                        textBlockFactory.SetValue(TextBlock.FontFamilyProperty, new FontFamily(new Uri(@"pack://application:,,,/"), "./fonts/#Onest Medium"));
                        FrameworkElementFactory gridFactory = new FrameworkElementFactory(typeof(Grid));

                        gridFactory.AppendChild(textBlockFactory);
                        borderFactory.AppendChild(gridFactory);
                        template.VisualTree = borderFactory;
                        button.Template = template;

                        // `GetHashCode` on a `Button` is the per-instance default, and
                        // `TileButton_Click` asks the same instance for it. The pair stored here
                        // therefore identifies the clicked tile's name and type.
                        _allCommandButtons.Add(button.GetHashCode(), (commandName, _currentCommandType));
                        CommandWordWrapPanel.Children.Add(button);
                    }
                }
                else
                {
                    CommandSettingsEmptyFolderText.Visibility = Visibility.Visible;
                }

                float animationDuration = 0.2f;
                // Only a hidden page is animated in. When the page is already visible, the call
                // stops after rebuilding the tiles.
                if (CommandSettingsGrid.Visibility == Visibility.Hidden)
                {
                    _animationPlayed = true;
                    CommandSettingsGrid.Visibility = Visibility.Visible;

                    DoubleAnimation showCommandSettingsGrid = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                    };
                    // After the fade, the page rebuilds itself once more. That inner call passes
                    // the `_animationPlayed` guard only if one of the slides has already cleared
                    // the flag.
                    showCommandSettingsGrid.Completed += (sender, e) =>
                    {
                        LaunchCommandSettingsPage(_currentCommandType, _currentCommandColorCode);
                        _animationPlayed = false;
                    };

                    CommandSettingsGrid.BeginAnimation(OpacityProperty, showCommandSettingsGrid);
                    
                    _animationPlayed = true;
                    TranslateTransform translateMainTitle = new TranslateTransform();
                    MainPageTitle.RenderTransform = translateMainTitle;
                    DoubleAnimation moveMainTitle = new DoubleAnimation
                    {
                        From = 0,
                        To = 26,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    moveMainTitle.Completed += (sender, e) =>
                    {
                        _animationPlayed = false;
                    };

                    translateMainTitle.BeginAnimation(TranslateTransform.XProperty, moveMainTitle);


                    _animationPlayed = true;
                    TranslateTransform translateCommandSettingsPathText = new TranslateTransform();
                    CommandSettingsPathText.RenderTransform = translateCommandSettingsPathText;

                    DoubleAnimation moveCommandSettingsPathText = new DoubleAnimation
                    {
                        From = -26,
                        To = 0,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration)),
                        EasingFunction = new QuadraticEase { EasingMode = EasingMode.EaseInOut }
                    };
                    moveCommandSettingsPathText.Completed += (sender, e) =>
                    {
                        _animationPlayed = false;
                    };

                    translateCommandSettingsPathText.BeginAnimation(TranslateTransform.XProperty, moveCommandSettingsPathText);
                }
            }
        }
        #endregion
        #region Плиточный конструктор команд
        /// <summary>
        /// Fades the tile editor out without saving, so anything typed there is dropped.
        /// `LoadTilePageVoid` rebuilds the editor from the stored command next time.
        /// </summary>
        private void TileReturnButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                _animationPlayed = true;
                float animationDuration = 0.2f;
                DoubleAnimation hideTileSettings = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                };
                hideTileSettings.Completed += (s, args) =>
                {
                    TileSettingsGrid.Visibility = Visibility.Hidden;
                    _animationPlayed = false;
                };

                TileSettingsGrid.BeginAnimation(OpacityProperty, hideTileSettings);
            }
        }
        /// <summary>
        /// The hash of the clicked tile button is the key that `LaunchCommandSettingsPage` recorded
        /// in `_allCommandButtons`.
        /// </summary>
        private void TileButton_Click(object sender, RoutedEventArgs e)
        {
            LoadTilePageVoid(sender.GetHashCode());
        }

        /// <summary>
        /// Fills the tile editor for the current command type. A non-zero hash loads that command,
        /// while 0 starts a new one. `TilePathText` keeps the name the editor was opened with, and
        /// save and delete use it as the dictionary key. `TileCommandNameTextBox` holds the name to
        /// save under, which may differ.
        /// </summary>
        private void LoadTilePageVoid(int buttonHashCode = 0)
        {
            if (!_animationPlayed)
            {
                if (buttonHashCode != 0)
                {
                    TilePathText.Text = _allCommandButtons[buttonHashCode].commandName;
                    TileCommandNameTextBox.Text = _allCommandButtons[buttonHashCode].commandName;
                }
                else
                {
                    // A new tile takes a name that no command on the page has, so saving or
                    // deleting it never reaches an existing command.
                    TilePathText.Text = "Новая команда";
                    // For example, if tiles named "Новая команда" and "Новая команда 2" exist, the
                    // loop tries " 2", then " 3", and stops at "Новая команда 3". When no tile
                    // uses the base name, the loop body never runs.
                    for (int i = 2; _allCommandButtons.Values.Any(tile => tile.commandName == TilePathText.Text); i++)
                    {
                        TilePathText.Text = $"Новая команда {i}";
                    }
                    TileCommandNameTextBox.Text = TilePathText.Text;
                }

                // Path controls are hidden for every type, and the `Launch` branch below shows
                // them again.
                TilePathsTextBlock.Visibility = Visibility.Hidden;
                TileAddPathsButton.Visibility = Visibility.Hidden;
                TilePathsWrapPanel.Visibility = Visibility.Hidden;
                TileRemovePathsButton.Visibility = Visibility.Hidden;

                TileActivationWordsWrapPanel.Children.Clear();
                TilePathsWrapPanel.Children.Clear();
                TileAnswerTextBox.Text = string.Empty;

                // New lists replace the old ones, so boxes from a previous session of the editor
                // are no longer tracked.
                _allActivationWordsTextBox = new List<TextBox>();
                _allPathsTextBoxes = new List<TextBox>();
                List<string> activationWords = new List<string>();
                List<string> paths = new List<string>();

                // Each branch sets the type caption. For an existing command, it reads that
                // command's activation words and answer from its type's dictionary, keyed by the
                // recorded name. Only `Launch` adds program paths. The name must still be a key,
                // because the indexer is used.
                switch (_currentCommandType)
                {
                    case ConstClass.CommandType.Coin:
                        TileCommandTypeText.Text = "Бросок монетки";
                        if (buttonHashCode != 0)
                        {
                            CoinCommandInfo coinCommandInfo = ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = coinCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = coinCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.Cube:
                        TileCommandTypeText.Text = "Бросок кубика";
                        if (buttonHashCode != 0)
                        {
                            CubeCommandInfo cubeCommandInfo = ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = cubeCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = cubeCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.Translate:
                        TileCommandTypeText.Text = "Перевод текста";
                        if (buttonHashCode != 0)
                        {
                            TranslateCommandInfo translateCommandInfo = ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = translateCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = translateCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.ReadTheText:
                        TileCommandTypeText.Text = "Чтение текста";
                        if (buttonHashCode != 0)
                        {
                            ReadTheTextCommandInfo readTheTextCommandInfo = ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = readTheTextCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = readTheTextCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.Pause:
                        TileCommandTypeText.Text = "Поставить паузу";
                        if (buttonHashCode != 0)
                        {
                            PauseCommandInfo pauseCommandInfo = ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = pauseCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = pauseCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.Calculate:
                        TileCommandTypeText.Text = "Калькулятор";
                        if (buttonHashCode != 0)
                        {
                            CalculateCommandInfo calculateCommandInfo = ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = calculateCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = calculateCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.Launch:
                        TilePathsTextBlock.Visibility = Visibility.Visible;
                        TileAddPathsButton.Visibility = Visibility.Visible;
                        TilePathsWrapPanel.Visibility = Visibility.Visible;
                        TileRemovePathsButton.Visibility = Visibility.Visible;
                        TileCommandTypeText.Text = "Запуск";
                        if (buttonHashCode != 0)
                        {
                            LaunchCommandInfo launchCommandInfo = ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = launchCommandInfo.ActivationWords;
                            paths = launchCommandInfo.PathsToProgram;
                            TileAnswerTextBox.Text = launchCommandInfo.Answer;
                        }
                        break;
                    case ConstClass.CommandType.CodeCommand:
                        TileCommandTypeText.Text = "Кодовая команда";
                        if (buttonHashCode != 0)
                        {
                            CodeCommandInfo codeCommandInfo = ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary[_allCommandButtons[buttonHashCode].commandName];
                            activationWords = codeCommandInfo.ActivationWords;
                            TileAnswerTextBox.Text = codeCommandInfo.Answer;
                        }
                        break;
                }

                // Activation-word boxes are 188 wide and path boxes 392. Each box is added to both
                // its tracking list and its panel, so save reads what the user sees.
                if (activationWords.Count > 0)
                {
                    foreach (string activationWord in activationWords)
                    {
                        TextBox textBox = CreateTextBox(188, activationWord);
                        _allActivationWordsTextBox.Add(textBox);
                        TileActivationWordsWrapPanel.Children.Add(textBox);
                    }
                }
                if (paths.Count > 0)
                {
                    foreach (string path in paths)
                    {
                        TextBox textBox = CreateTextBox(392, path);
                        _allPathsTextBoxes.Add(textBox);
                        TilePathsWrapPanel.Children.Add(textBox);
                    }
                }

                // The editor only fades in when it was hidden, and the fade's completion releases
                // the animation guard.
                float animationDuration = 0.2f;
                if (TileSettingsGrid.Visibility == Visibility.Hidden)
                {
                    _animationPlayed = true;
                    TileSettingsGrid.Visibility = Visibility.Visible;

                    DoubleAnimation showTileSettingsGrid = new DoubleAnimation
                    {
                        From = 0,
                        To = 1,
                        Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                    };
                    showTileSettingsGrid.Completed += (sender, e) =>
                    {
                        _animationPlayed = false;
                    };

                    TileSettingsGrid.BeginAnimation(OpacityProperty, showTileSettingsGrid);
                }
            }
        }
        /// <summary>
        /// Each added word box starts empty. A box still blank when saving is dropped by
        /// `RemoveNulledActivationWordsVoid`.
        /// </summary>
        private void AddTileActivationWordsButton_Click(object sender, RoutedEventArgs e)
        {
            TextBox textBox = CreateTextBox(188);
            _allActivationWordsTextBox.Add(textBox);
            TileActivationWordsWrapPanel.Children.Add(textBox);
        }

        /// <summary>
        /// Added path boxes start empty as well. A box still blank when saving is dropped by
        /// `RemoveNulledPathsVoid`.
        /// </summary>
        private void TileAddPathsButton_Click(object sender, RoutedEventArgs e)
        {
            TextBox textBox = CreateTextBox(392);
            _allPathsTextBoxes.Add(textBox);
            TilePathsWrapPanel.Children.Add(textBox);
        }
        /// <summary>
        /// Saving checks in this order: blank boxes are removed, words are lowercased, then checked
        /// for repeats within the tile, then for a name clash, then for words owned by other
        /// commands. Any failure shakes the offending boxes and returns with nothing changed. On
        /// success, the command is re-stored under its new name and its words are re-registered in
        /// `AllKeysDictionary`. The result is saved and the editor closes.
        /// </summary>
        private void SaveTilesButton_Click(object sender, RoutedEventArgs e)
        {
            if (!_animationPlayed)
            {
                RemoveNulledActivationWordsVoid();
                RemoveNulledPathsVoid();

                List<string> activationWordList = new List<string>();
                List<string> pathList = new List<string>();

                foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                {
                    activationWordList.Add(currentTextBox.Text.ToLower());
                }
                // For example, boxes "Привет", "привет" and "пока" lowercase to two "привет"
                // entries, giving the list ["привет"]. Both of those boxes shake and turn red, and
                // nothing is stored.
                var nonUniqActivationWordLint = activationWordList.GroupBy(x => x).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                if (nonUniqActivationWordLint.Count > 0)
                {
                    foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                    {
                        if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                        {
                            ShakeElement(currentTextBox);
                            TextBoxErrorColor(currentTextBox);
                        }
                    }
                    return;
                }

                switch (_currentCommandType)
                {
                    // The seven branches after `Coin` repeat its steps and differ only in the
                    // dictionary, the info type and the registered call.
                    case ConstClass.CommandType.Coin:
                        // TilePathText still holds the name the tile was opened with (a free
                        // "Новая команда" name for a new one). A rename is refused only if the
                        // new name already belongs to a different command of this type.
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        // `AllKeysDictionary` receives words from every command type, so a word
                        // already used by any other command is refused. For a command that already
                        // exists under `TilePathText`, its own current words are exempt. For a new
                        // command, every registered word counts as taken.
                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        // The command's old words are unregistered before its new list is added. A
                        // word kept through the edit is therefore added back without meeting
                        // itself.
                        if (ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        // Removing under the old name and adding under the new one is how a rename
                        // happens. If the name is unchanged, it simply replaces the entry. Every
                        // saved command gets the fixed `ColorCode` "#6D6F78", not the page's tile
                        // colour.
                        ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.Add(TileCommandNameTextBox.Text, new CoinCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            // Each lowercased word maps to a handler taking a value and a command.
                            // The `Coin` handler passes on only the command argument.
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (value, command) => BoberMate.CommandClass.Coin((string)command));
                        }
                        break;
                    case ConstClass.CommandType.Cube:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.Add(TileCommandNameTextBox.Text, new CubeCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            // Like the `Coin` handler, the `Cube` handler uses only the command
                            // argument and ignores the value.
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (value, command) => BoberMate.CommandClass.Cube((string)command));
                        }
                        break;
                    case ConstClass.CommandType.Translate:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.Add(TileCommandNameTextBox.Text, new TranslateCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            // Removing the key first means the following `Add` never finds the
                            // word already present.
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord.ToLower());
                            // `Translate`, `ReadTheText` and `Calculate` pass both arguments on.
                            // The other types pass only the command.
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (text, command) => BoberMate.CommandClass.Translate((string)text, (string)command));
                        }
                        break;
                    case ConstClass.CommandType.ReadTheText:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.Add(TileCommandNameTextBox.Text, new ReadTheTextCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord.ToLower());
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (text, command) => BoberMate.CommandClass.ReadTheText((string)text, (string)command));
                        }
                        break;
                    case ConstClass.CommandType.Pause:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.Add(TileCommandNameTextBox.Text, new PauseCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord.ToLower());
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (value, command) => BoberMate.CommandClass.Pause((string)command));
                        }
                        break;
                    case ConstClass.CommandType.Calculate:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.Add(TileCommandNameTextBox.Text, new CalculateCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord.ToLower());
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (text, command) => BoberMate.CommandClass.Calculate((string)text, (string)command));
                        }
                        break;
                    case ConstClass.CommandType.Launch:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        // Only `Launch` stores paths. They are lowercased and checked for repeats
                        // in the same way as words; for example, "C:\App.exe" and "c:\app.exe"
                        // collide and both boxes shake. The duplicate list is reused here, and it
                        // is empty at this point because any earlier conflict returned.
                        foreach (TextBox currentTextBox in _allPathsTextBoxes)
                        {
                            pathList.Add(currentTextBox.Text.ToLower());
                        }
                        nonUniqActivationWordLint = pathList.GroupBy(x => x).Where(g => g.Count() > 1).Select(g => g.Key).ToList();
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allPathsTextBoxes)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.Remove(TilePathText.Text);
                        // `PathsToProgram` receives the lowercased paths, not the text exactly as
                        // typed.
                        ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.Add(TileCommandNameTextBox.Text, new LaunchCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, PathsToProgram = pathList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord.ToLower());
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (value, command) => BoberMate.CommandClass.Launch((string)command));
                        }
                        break;
                    case ConstClass.CommandType.CodeCommand:
                        if (TilePathText.Text != TileCommandNameTextBox.Text && ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.ContainsKey(TileCommandNameTextBox.Text))
                        {
                            ShakeElement(TileCommandNameTextBox);
                            return;
                        }

                        foreach (string currentActivationWord in activationWordList)
                        {
                            if (ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.ContainsKey(TilePathText.Text))
                            {
                                if (!ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary[TilePathText.Text].ActivationWords.Contains(currentActivationWord) && ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                                {
                                    nonUniqActivationWordLint.Add(currentActivationWord);
                                }
                            }
                            else if (ProgramSettingsClass.AllKeysDictionary.ContainsKey(currentActivationWord))
                            {
                                nonUniqActivationWordLint.Add(currentActivationWord);
                            }
                        }
                        if (nonUniqActivationWordLint.Count > 0)
                        {
                            foreach (TextBox currentTextBox in _allActivationWordsTextBox)
                            {
                                if (nonUniqActivationWordLint.Contains(currentTextBox.Text.ToLower()))
                                {
                                    ShakeElement(currentTextBox);
                                    TextBoxErrorColor(currentTextBox);
                                }
                            }
                            return;
                        }

                        if (ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.ContainsKey(TilePathText.Text))
                        {
                            foreach (var key in ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary[TilePathText.Text].ActivationWords)
                            {
                                ProgramSettingsClass.AllKeysDictionary.Remove(key);
                            }
                        }
                        ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.Remove(TilePathText.Text);
                        ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.Add(TileCommandNameTextBox.Text, new CodeCommandInfo { ColorCode = "#6D6F78", ActivationWords = activationWordList, Answer = TileAnswerTextBox.Text });
                        foreach (var activationWord in activationWordList)
                        {
                            // Every entry of `activationWordList` was lowercased when it was
                            // collected. Removing it without `ToLower` therefore targets the same
                            // key that the next call adds.
                            ProgramSettingsClass.AllKeysDictionary.Remove(activationWord);
                            ProgramSettingsClass.AllKeysDictionary.Add(activationWord.ToLower(), (value, command) => BoberMate.CommandClass.CodeWords((string)command));
                        }
                        break;
                }
                // The commands are saved after the switch has finished. An unmatched type reaches
                // this point with nothing changed and still saves.
                ProgramSettingsClass.SaveCommands();
                _animationPlayed = true;
                float animationDuration = 0.2f;
                DoubleAnimation hideTileSettings = new DoubleAnimation
                {
                    From = 1,
                    To = 0,
                    Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
                };
                // After the fade, the list page, which stayed visible underneath, is rebuilt so
                // that a renamed, added or removed tile appears.
                hideTileSettings.Completed += (s, args) =>
                {
                    TileSettingsGrid.Visibility = Visibility.Hidden;
                    _animationPlayed = false;
                    LaunchCommandSettingsPage(_currentCommandType, _currentCommandColorCode);
                };

                TileSettingsGrid.BeginAnimation(OpacityProperty, hideTileSettings);
            }
        }

        /// <summary>
        /// The remove button only strips blank boxes. Boxes that hold text stay, and the user
        /// clears a box to delete it.
        /// </summary>
        private void TileRemoveActivationWordsButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveNulledActivationWordsVoid();
        }
        /// <summary>
        /// Walking from the end keeps the indexes not yet visited valid while items are removed.
        /// For example, with boxes ["a", "", "новый тайл"], index 2 and then index 1 go, leaving
        /// ["a"]. Text is compared after trimming, so "  " counts as blank.
        /// </summary>
        private void RemoveNulledActivationWordsVoid()
        {
            if (_allActivationWordsTextBox.Count > 0)
            {
                for (int i = _allActivationWordsTextBox.Count - 1; i >= 0; i--)
                {
                    if (_allActivationWordsTextBox[i].Text.Trim() == string.Empty || _allActivationWordsTextBox[i].Text.Trim() == "новый тайл")
                    {
                        TileActivationWordsWrapPanel.Children.Remove(_allActivationWordsTextBox[i]);
                        _allActivationWordsTextBox.Remove(_allActivationWordsTextBox[i]);
                    }
                }
            }
        }

        private void TileRemovePathsButton_Click(object sender, RoutedEventArgs e)
        {
            RemoveNulledPathsVoid();
        }
        /// <summary>
        /// Paths are removed only when blank after trimming. No placeholder text is treated as
        /// empty.
        /// </summary>
        private void RemoveNulledPathsVoid()
        {
            if (_allPathsTextBoxes.Count > 0)
            {
                for (int i = _allPathsTextBoxes.Count - 1; i >= 0; i--)
                {
                    if (_allPathsTextBoxes[i].Text.Trim() == string.Empty)
                    {
                        TilePathsWrapPanel.Children.Remove(_allPathsTextBoxes[i]);
                        _allPathsTextBoxes.Remove(_allPathsTextBoxes[i]);
                    }
                }
            }
        }

        /// <summary>
        /// The delete uses the name the editor was opened with. A new, unsaved tile's generated
        /// name matches no key, so nothing is removed, yet the commands are still saved and the
        /// editor closes. Unlike saving, this handler has no `_animationPlayed` guard.
        /// </summary>
        private void DeleteTilesButton_Click(object sender, RoutedEventArgs e)
        {
            switch (_currentCommandType)
            {
                case ConstClass.CommandType.Coin:
                    if (ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.CoinCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.Cube:
                    if (ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.CubeCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.Translate:
                    if (ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.TranslateCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.ReadTheText:
                    if (ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.ReadTheTextCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.Pause:
                    if (ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.PauseCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.Calculate:
                    if (ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.CalculateCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.Launch:
                    if (ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        // The deleted command's words are unregistered, so saying them no longer
                        // triggers anything.
                        foreach (var key in ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.LaunchCommandsDictionary.Remove(TilePathText.Text);
                    break;
                case ConstClass.CommandType.CodeCommand:
                    if (ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.ContainsKey(TilePathText.Text))
                    {
                        foreach (var key in ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary[TilePathText.Text].ActivationWords)
                        {
                            ProgramSettingsClass.AllKeysDictionary.Remove(key);
                        }
                    }
                    ProgramSettingsClass.CurrentCommands.CodeCommandsDictionary.Remove(TilePathText.Text);
                    break;
            }
            ProgramSettingsClass.SaveCommands();

            _animationPlayed = true;
            float animationDuration = 0.2f;
            DoubleAnimation hideTileSettings = new DoubleAnimation
            {
                From = 1,
                To = 0,
                Duration = new Duration(TimeSpan.FromSeconds(animationDuration))
            };
            hideTileSettings.Completed += (s, args) =>
            {
                TileSettingsGrid.Visibility = Visibility.Hidden;
                _animationPlayed = false;
                LaunchCommandSettingsPage(_currentCommandType, _currentCommandColorCode);
            };

            TileSettingsGrid.BeginAnimation(OpacityProperty, hideTileSettings);
        }

        /// <summary>
        /// The code-built template is a grey border with radius 10 holding a `ScrollViewer` named
        /// "PART_ContentHost". A WPF `TextBox` looks for that part name to host its editable text.
        /// The border is the first visual child, which `TextBoxErrorColor` finds and recolours.
        /// With no text given, the box starts empty.
        /// </summary>
        private TextBox CreateTextBox(int width, string text = null)
        {
            TextBox textBox = new TextBox
            {
                Height = 31,
                Margin = new Thickness(9, 5, 0, 0),
                VerticalAlignment = VerticalAlignment.Top,
                HorizontalAlignment = HorizontalAlignment.Left,
                VerticalContentAlignment = VerticalAlignment.Center,
                TextWrapping = TextWrapping.NoWrap,
                FontFamily = new FontFamily(new Uri(@"pack://application:,,,/"), "./fonts/#Onest Medium"),
                Text = text,
                Width = width
            };
            ControlTemplate template = new ControlTemplate(typeof(TextBox));
            FrameworkElementFactory borderFactory = new FrameworkElementFactory(typeof(Border));
            borderFactory.SetValue(Border.BackgroundProperty, new SolidColorBrush((Color)ColorConverter.ConvertFromString("#6D6F78")));
            borderFactory.SetValue(Border.CornerRadiusProperty, new CornerRadius(10));
            borderFactory.SetValue(Border.PaddingProperty, new Thickness(6, 0, 0, 4));

            FrameworkElementFactory scrollViewerFactory = new FrameworkElementFactory(typeof(ScrollViewer));
            scrollViewerFactory.SetValue(FrameworkElement.HeightProperty, 30.0);
            scrollViewerFactory.SetValue(FrameworkElement.MarginProperty, new Thickness(6, 0, 10, 0));
            scrollViewerFactory.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Top);
            scrollViewerFactory.SetValue(Control.ForegroundProperty, Brushes.White);
            scrollViewerFactory.Name = "PART_ContentHost";

            borderFactory.AppendChild(scrollViewerFactory);
            template.VisualTree = borderFactory;
            textBox.Template = template;
            return textBox;
        }

        /// <summary>
        /// The shake starts at ±6 px and shrinks by a factor of 0.57 on each pass.
        /// </summary>
        public void ShakeElement(UIElement element)
        {
            double fadeFactor = 0.57;
            double fromValue = -6;
            double toValue = 6;

            SingleShake(element, fadeFactor, fromValue, toValue);
        }

        /// <summary>
        /// Each pass moves `X` from `fromValue` to `toValue` and back over 0.1 s each way, then
        /// shrinks both by the factor and starts another pass while their span exceeds 2. Each pass
        /// installs a new transform on the element.
        /// </summary>
        private void SingleShake(UIElement element, double fadeFactor, double fromValue, double toValue)
        {
            double duration = 0.10;

            TranslateTransform translateTransform = new TranslateTransform();
            element.RenderTransform = translateTransform;

            DoubleAnimation animation = new DoubleAnimation
            {
                From = fromValue,
                To = toValue,
                Duration = TimeSpan.FromSeconds(duration),
                AutoReverse = true,
                RepeatBehavior = new RepeatBehavior(1), // Одно повторение для плавного возврата
            };

            animation.Completed += (s, e) =>
            {
                fromValue *= fadeFactor;
                toValue *= fadeFactor;

                // Starting from ±6, the passes run at ±6, ±3.42, ±1.95 and ±1.11. After the fourth
                // pass, the span of about 1.27 is at most 2, so the shake stops after four passes,
                // about 0.8 s.
                if (Math.Abs(toValue - fromValue) > 2)
                {
                    SingleShake(element, fadeFactor, fromValue, toValue);
                }
                else
                {
                    fadeFactor = 0.60;
                    fromValue = -5;
                    toValue = 5;
                }
            };

            translateTransform.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// A new red brush is placed on the box's first inner `Border` and animated back to the
        /// grey "#6D6F78" over 0.7 s. If no `Border` is found, for example before the template is
        /// applied, nothing changes.
        /// </summary>
        public void TextBoxErrorColor(TextBox element)
        {
            Color errorColor = (Color)ColorConverter.ConvertFromString("#FA233C");
            Color originColor = (Color)ColorConverter.ConvertFromString("#6D6F78");
            double duration = 0.70;

            Border border = FindChildBorder(element);
            if (border != null)
            {
                SolidColorBrush brush = new SolidColorBrush(errorColor);
                border.Background = brush;

                ColorAnimation animation = new ColorAnimation
                {
                    From = errorColor,
                    To = originColor,
                    Duration = new Duration(TimeSpan.FromSeconds(duration)),
                };

                brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }
        }

        /// <summary>
        /// Same red-to-grey fade as `TextBoxErrorColor`, but applied to the button's own
        /// `Background`.
        /// </summary>
        public void ButtonErrorColor(Button element)
        {
            Color errorColor = (Color)ColorConverter.ConvertFromString("#FA233C");
            Color originColor = (Color)ColorConverter.ConvertFromString("#6D6F78");
            double duration = 0.70;

            if (element != null)
            {
                SolidColorBrush brush = new SolidColorBrush(errorColor);
                element.Background = brush;

                ColorAnimation animation = new ColorAnimation
                {
                    From = errorColor,
                    To = originColor,
                    Duration = new Duration(TimeSpan.FromSeconds(duration)),
                };

                brush.BeginAnimation(SolidColorBrush.ColorProperty, animation);
            }
        }

        /// <summary>
        /// Searches the visual tree depth-first: each child is tested before its descendants, and a
        /// later sibling is tried only after the earlier child's subtree. The first `Border` found
        /// is returned, or null when the subtree has none.
        /// </summary>
        private static Border FindChildBorder(DependencyObject parent)
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child is Border border)
                {
                    return border;
                }
                var result = FindChildBorder(child);
                if (result != null)
                    return result;
            }
            return null;
        }
        #endregion

        /// <summary>
        /// `CommandSettingsGrid` and `TileSettingsGrid` both route their `IsVisibleChanged` here.
        /// While either is shown, the settings open and close handlers leave the header titles
        /// where they are.
        /// </summary>
        private void VisibilityChangedHandler(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (CommandSettingsGrid.Visibility == Visibility.Visible || TileSettingsGrid.Visibility == Visibility.Visible)
            {
                _cancelHeaderAnimation = true;
            }
            else
            {
                _cancelHeaderAnimation = false;
            }
        }

        #region Координаты мыши для отладки
        /// <summary>
        /// Each start creates a new 10 ms timer and opens the popup. Stopping halts that timer and
        /// closes the popup.
        /// </summary>
        private void SwitchingTracking()
        {
            if (!_isTracking)
            {
                _updateTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(10) };
                _updateTimer.Tick += UpdateCursorPosition;
                _updateTimer.Start();

                CoordPopup.IsOpen = true;
                _isTracking = true;
            }
            else
            {
                _updateTimer.Stop();
                CoordPopup.IsOpen = false;
                _isTracking = false;
            }
        }

        /// <summary>
        /// The popup is offset 8 px right of and 4 px below the cursor reading, so it does not sit
        /// under the pointer.
        /// </summary>
        private void UpdateCursorPosition(object sender, EventArgs e)
        {
            Point cursorPos = GetCursorScreenPosition();

            CoordText.Text = $"X: {cursorPos.X:0}, Y: {cursorPos.Y:0}";

            CoordPopup.HorizontalOffset = cursorPos.X + 8;
            CoordPopup.VerticalOffset = cursorPos.Y + 4;
        }

        /// <summary>
        /// `Win32Point` is two ints laid out in order, matching the point structure that
        /// `GetCursorPos` fills.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Win32Point { public int X, Y; }

        public static class Win32
        {
            [DllImport("user32.dll")]
            public static extern bool GetCursorPos(ref Win32Point pt);
        }

        /// <summary>
        /// `GetCursorScreenPosition` ignores the result of `GetCursorPos`. On failure it returns
        /// whatever the struct held, which is (0, 0) here.
        /// </summary>
        private Point GetCursorScreenPosition()
        {
            Win32Point win32Point = new Win32Point();
            Win32.GetCursorPos(ref win32Point);
            return new Point(win32Point.X, win32Point.Y);
        }

        /// <summary>
        /// Double-clicking the coordinates stops tracking. This assumes `_updateTimer` exists,
        /// which is true only after tracking has started at least once.
        /// </summary>
        private void CoordText_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            CoordPopup.IsOpen = false;
            _updateTimer.Stop();
            _isTracking = false;
        }
        #endregion

        #region Кнопки закрытия и сворачивания
        /// <summary>
        /// `DragMove` must run while the left button is down, which a `MouseLeftButtonDown` handler
        /// ensures.
        /// </summary>
        private void CustomTitleBar_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            DragMove();
        }

        private void ButtonMinimize_Click(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// The close button hides the window to the tray; the program keeps running.
        /// </summary>
        private void ButtonClose_Click(object sender, RoutedEventArgs e)
        {
            MinimizeAppTotray();
        }

        /// <summary>
        /// Opens the context menu that the button itself carries; the button must have one set.
        /// </summary>
        private void ButtonClose_RightClick(object sender, RoutedEventArgs e)
        {
            if (sender is Button CurrentButton)
                CurrentButton.ContextMenu.IsOpen = true;
        }
        #endregion

        #region Трей

        /// <summary>
        /// The tray icon is disposed before shutdown, so it does not stay in the notification area
        /// after the process ends.
        /// </summary>
        private void CloseMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TrayIcon.Dispose();
            Application.Current.Shutdown();
        }

        /// <summary>
        /// Hides the window to the tray in the same way as `MinimizeAppTotray`, relabelling menu
        /// item 0 so that it restores the window next.
        /// </summary>
        private void MinimizeToTrayMenuItem_Click(object sender, RoutedEventArgs e)
        {
            TrayIcon.ContextMenuStrip.Items[0].Text = "Развернуть";
            Hide();
        }

        /// <summary>
        /// The menu items are added in a fixed order, so index 0 is the show/hide item, index 1 the
        /// assistant item, and index 2 exit. Handlers elsewhere depend on those indexes. A left
        /// click on the icon always restores the window.
        /// </summary>
        public void InitializeTrey()
        {
            TrayIcon = new System.Windows.Forms.NotifyIcon
            {
                Icon = new Icon(Application.GetResourceStream(new Uri("/images/Tray-icon-OFF.ico", UriKind.Relative)).Stream),
                Text = "BoberMate",
                Visible = true
            };

            TrayIcon.MouseClick += (s, e) =>
            {
                if (e.Button == System.Windows.Forms.MouseButtons.Left)
                {
                    ExpandApp();
                }
            };

            TrayIcon.ContextMenuStrip = new System.Windows.Forms.ContextMenuStrip();
            // Item 0's caption serves as the window state: "Развернуть" means the window is
            // hidden, so a click restores it. Any other caption hides the window.
            TrayIcon.ContextMenuStrip.Items.Add("Свернуть в трей", null, (s, e) =>
            {
                if (TrayIcon.ContextMenuStrip.Items[0].Text == "Развернуть")
                {
                    ExpandApp();
                }
                else
                {
                    MinimizeAppTotray();
                }
            });
            // Item 1 launches the assistant while its caption still reads "Запустить ассистента",
            // and stops it for any other caption.
            TrayIcon.ContextMenuStrip.Items.Add("Запустить ассистента", null, (s, e) =>
            {
                if (TrayIcon.ContextMenuStrip.Items[1].Text == "Запустить ассистента")
                    AssistantStateManagementClass.LaunchAssistant();
                else
                    AssistantStateManagementClass.StopAssistant();
            });
            TrayIcon.ContextMenuStrip.Items.Add("Выйти", null, (s, e) => CloseApp());
            Closing += MainWindow_Closing;
        }

        /// <summary>
        /// Every close request is cancelled and the window hides instead. The process ends only
        /// through `CloseApp` or `CloseMenuItem_Click`, which shut the application down.
        /// </summary>
        private void MainWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            e.Cancel = true;
            this.MinimizeAppTotray();
        }

        public void MinimizeAppTotray()
        {
            TrayIcon.ContextMenuStrip.Items[0].Text = "Развернуть";
            this.Hide(); // Скрываем окно
        }

        /// <summary>
        /// Relabels item 0, shows and restores the window, and brings it to the front.
        /// </summary>
        public void ExpandApp()
        {
            TrayIcon.ContextMenuStrip.Items[0].Text = "Свернуть в трей";
            this.Show(); // Показываем окно
            this.WindowState = WindowState.Normal; // Восстанавливаем окно
            this.Activate(); // Фокусируем окно
            
        }

        /// <summary>
        /// Used by the tray's exit item; it disposes the icon first, as `CloseMenuItem_Click` does.
        /// </summary>
        public void CloseApp()
        {
            TrayIcon.Dispose();
            Application.Current.Shutdown();
        }
        #endregion
    }
}
