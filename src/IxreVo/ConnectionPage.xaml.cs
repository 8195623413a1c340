/*
 * Runs the login screen, which collects a server, database, terminal, user name and password and
 * hands them to the shared adjustment service before opening the inventory search. The constructor
 * restores earlier values from application properties and SecureStorage and moves any plain-text
 * password into SecureStorage. Leaving the server field fetches the login data sources and fills
 * the database field. Navigate needs the EULA accepted and, unless insecure connections are
 * allowed, an https server. Every handler copies the current AppData into the service before using
 * it.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Globalization;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ZXing.Mobile;
using System.Net.Http;
using Rg.Plugins.Popup.Services;
using System.Threading.Tasks;
using static IxreVo.Utilities;
using FendaVik;
using Xamarin.Essentials;

namespace IxreVo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ConnectionPage : ContentPage
	{
		/// <summary>
		/// The service belongs to the first page in the navigation stack, so every ConnectionPage,
		/// including one rebuilt after a language change, shares one service object.
		/// </summary>
		public MfgAdjustmentServiceManager Service { get { return rootPage.Service; } }
		/// <summary>
		/// Called for Login clicks, by the EULA accept command (sender is Eula, so the EULA check
		/// is skipped) and from OnAppearing with a null sender.
		/// </summary>
		public async void Navigate(System.Object sender, EventArgs args)
		{
			// Cleared so a later OnAppearing does not start another login on its own.
			NavigateOnAppearing = false;
			ShowHideBusy(true);
            Server.FieldValue = Server.FieldValue.Trim();
            UserName.FieldValue = UserName.FieldValue.Trim();

			try
			{
				AppData data = (AppData)BindingContext;
				// ProcessEula downloads through this same service, so the connection data is set
				// before that call.
				Service.SetServiceManagerData(data.GetMFGServiceManagerData());
				// Returns early while the EULA is on screen or when its download gave nothing;
				// accepting the EULA calls Navigate again.
				if (await ProcessEula(sender)) { return; }

				if (Utilities.HasMatch(data.Server, "https://") || data.allowInsecureConnection)
				{
					Service.SetServiceManagerData(data.GetMFGServiceManagerData());
					ShowHideBusy(true);

                    // The push is queued on the main thread, so the indicator below is hidden
                    // before the new page actually appears.
                    Device.BeginInvokeOnMainThread(async()=>{
						await Application.Current.MainPage.Navigation.PushAsync(new InventorySearch() {BindingContext = data});
                    });
					ActivityIndicator.IsVisible = ActivityIndicator.IsRunning = false;
				}
				else
				{
					await DisplayAlert(Languages.Error, Languages.SecureConnectionError, Languages.OK);
				}
			}
			catch (Exception error)
			{
				ShowHideBusy(false);
				await rootPage.HandleError(error.Message, "", "", "", error);
			}

			// Runs on every path except the early EULA return, where ProcessEula has already
			// cleared the busy state.
			ShowHideBusy(false);

		}
		/// <summary>
		/// Requires non-empty server, database, user name and password; the terminal is optional.
		/// </summary>
		bool InfoComplete()
		{
			bool infoComplete = false;
			if (!string.IsNullOrEmpty(Server.FieldValue) && !string.IsNullOrEmpty(Database.Text) && !string.IsNullOrEmpty(UserName.FieldValue) && !string.IsNullOrEmpty(Password.FieldValue))
			{
				infoComplete = true;
			}
			return infoComplete;
		}

		/// <summary>
		/// Runs each time the page shows, including on return from later pages, so a stored server
		/// causes a logout and the heartbeat timer is stopped and dropped before any new login.
		/// </summary>
		protected override async void OnAppearing()
		{
			try
			{
				string currentSSID = DependencyService.Get<IConnectionInfo>().GetCurrentWiFiSSID();
				AppData data = (AppData)BindingContext;
				MfgAdjustmentServiceManagerData mdata = data.GetMFGServiceManagerData();
				Service.SetServiceManagerData(mdata);
				if (mdata.Server != null)
				{
					Service.Logout();
					if (data.HeartbeatTimer != null)
					{
						data.HeartbeatTimer.Stop();
						data.HeartbeatTimer = null;
					}
				}
				data.SSID = currentSSID;

				if (NavigateOnAppearing)
				{
					Navigate(null, null);
				}
			}
			catch (Exception error)
			{
				await rootPage.HandleError(error.Message, "", "", "", error);
			}
		}
		protected override async void OnDisappearing()
		{
			Trace.WriteLine("ConnectionPage Disappearing: ");
		}
		bool NavigateOnAppearing { get; set; }
		public EventHandler LanguagesEventHandler { get; set; }
		/// <summary>
		/// Reads the root page's binding context, not this page's.
		/// </summary>
		public AppData appdata { get { return (AppData)rootPage.BindingContext; } }


		/// <summary>
		/// The database text lives in the inner Entry of EntryNoKeyboard.
		/// </summary>
		public Entry Database { get { return EntryNoKeyboard.EntryData; } }
		public KeyValuePair<string, string> SelectedDatabase { get; set; }

		/// <summary>
		/// Initialised before the constructor body, so the first page in the navigation stack must
		/// be a NavigationScreen or construction fails on the cast.
		/// </summary>
		private NavigationScreen rootPage = (NavigationScreen)Application.Current.MainPage.Navigation.NavigationStack[0];
		public ConnectionPage()
		{
			NavigationPage.SetHasNavigationBar(this, false);

			InitializeComponent();

			About.SVGImageName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Assets.Common.information-outline.svg";
			LangIcon.SVGImageName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Assets.Common.LanguageIcon.svg";
			Scanner.IconSVGImageName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name + ".Assets.Common.Camera.svg";
			// The currentLanguage property must hold a culture name before this page is built.
			CultureInfo ci = new CultureInfo(Application.Current.Properties["currentLanguage"] as string);
			Languages.Culture = ci;
			DependencyService.Get<ILocalize>().SetLocale(ci);
			BindingContext = new AppData();

			string projectName = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
			// The logo map must contain this assembly's name as a key.
			AppLogo.SVGImageName = rootPage.ProjectToLogoNameMap[projectName];
			Login.IsEnabled = false;
			ActivityIndicator.IsVisible = false;
			ActivityIndicator.IsRunning = false;
			SizeChanged += new EventHandler(Sizing);
			LangStack.SizeChanged += (sender, args) =>
			{
				LangOptions.WidthRequest = LangStack.Width + 10;
			};
			// Two-way, so choosing a data source writes back to AppData.Database.
			Database.SetBinding(Entry.TextProperty, "Database", BindingMode.TwoWay);



			EntryNoKeyboard.Focused += ShowDatasourceOptions;
			// Database text changes re-run the Login enable check, which reads all four required
			// fields.
			Database.TextChanged += (sender, e) => Common_TextChanged(sender, e);
			if (Application.Current.Properties.ContainsKey("Server"))
			{
				Server.FieldValue = Application.Current.Properties["Server"] as string;
			}
			if (Application.Current.Properties.ContainsKey("Database"))
			{
				Database.Text = (string)Application.Current.Properties["Database"];
			}
			if (Application.Current.Properties.ContainsKey("Terminal"))
			{
				Terminal.FieldValue = Application.Current.Properties["Terminal"] as string;
			}
			if (Application.Current.Properties.ContainsKey("UserName"))
			{
				UserName.FieldValue = Application.Current.Properties["UserName"] as string;
			}
			// A password still kept in plain application properties is copied into the field and
			// moved to SecureStorage, which also deletes the property copy.
			if (Application.Current.Properties.ContainsKey("PlainTextPassword"))
			{
				string storedPassword = Application.Current.Properties["PlainTextPassword"] as string;
				Password.FieldValue = storedPassword;
				StorePassword(storedPassword);
			}
			else
			{
				// LoadStoredPassword is async void, so the password may arrive after the
				// constructor returns.
				LoadStoredPassword();
			}
			ShowHideFields.Text = Languages.ShowDetailedFields + " ▲";

			// Hiding the details restores the logo, language options and scanner and moves About
			// back to row 4; showing them only moves About to row 3 and narrows the margin.
			ShowHideFields.Clicked += (s, a) =>
			{
				DetailedFields.IsVisible = !DetailedFields.IsVisible;
				if (DetailedFields.IsVisible)
				{
					ShowHideFields.Text = Languages.HideDetailedFields + " ▼";
					MainFrame.Margin = new Thickness(25, 5);
					About.SetValue(Grid.RowProperty, 3);
				}
				else
				{
					ShowHideFields.Text = Languages.ShowDetailedFields + " ▲";
					AppLogo.IsVisible = true;
					LangOptions.IsVisible = true;
					Scanner.IsVisible = true;

					About.HeightRequest = 30;
					About.WidthRequest = 30;
					MainFrame.Margin = new Thickness(25, 50);
					About.SetValue(Grid.RowProperty, 4);
				}
			};

			// Called once at construction to reuse the saved database or, when none is saved, open
			// the data source picker.
			Server_Unfocused(Server, new EventArgs());
			Login.Clicked += Navigate;

			Eula.CancelCommand = new Command(() =>
			{
				// Storing false makes the next login attempt show the EULA again.
				Application.Current.Properties["EulaAccepted"] = false;
				Eula.IsVisible = false;
			});

			Eula.AcceptCommand = new Command(() =>
			{
				Eula.IsVisible = false;
				Application.Current.Properties["EulaAccepted"] = true;
				// Passing Eula as sender makes ProcessEula return false so login continues at
				// once.
				Navigate(Eula, null);
			});
		}
		private void Sizing(System.Object sender, EventArgs args)
		{

		}
		public void ShowHideBusy(bool busy)
		{
			// Making the page input-transparent blocks taps while busy; the dim animation is
			// started and not awaited.
			InputTransparent = ActivityIndicator.IsRunning = ActivityIndicator.IsVisible = busy;
			DimBackground(busy);
		}
		private void SaveConnectionInfo(Dictionary<string, dynamic> info)
		{
			AppData data = (AppData)BindingContext;
			// Settings are saved only when the info holds a string under "result".
			if (Utilities.HasValueFor<string>(info, "result"))
			{
				string returnResult = info["result"];
				Application.Current.Properties["Server"] = data.Server.Trim();
				Application.Current.Properties["Database"] = data.Database;
				Application.Current.Properties["UserName"] = data.UserName.Trim();
				Application.Current.Properties["Terminal"] = data.Terminal;
				StorePassword(data.Password);
				Application.Current.SavePropertiesAsync();
			}
		}

		/// <summary>
		/// A null password deletes the secure entry; after either branch any plain-text copy in
		/// application properties is removed and the properties are saved only if such a copy
		/// existed. Errors are only traced.
		/// </summary>
		private async void StorePassword(string password)
		{
			try
			{
				if (password == null)
				{
					SecureStorage.Remove("PlainTextPassword");
				}
				else
				{
					await SecureStorage.SetAsync("PlainTextPassword", password);
				}
				if (Application.Current.Properties.Remove("PlainTextPassword"))
				{
					await Application.Current.SavePropertiesAsync();
				}
			}
			catch (Exception error)
			{
				Trace.WriteLine(error.Message);
			}
		}

		private async void LoadStoredPassword()
		{
			try
			{
				string storedPassword = await SecureStorage.GetAsync("PlainTextPassword");
				if (storedPassword != null)
				{
					Password.FieldValue = storedPassword;
				}
			}
			catch (Exception error)
			{
				Trace.WriteLine(error.Message);
			}
		}



		public async void Scan(System.Object sender, EventArgs args)
		{
			try
			{
				MobileBarcodeScanner scanner = new MobileBarcodeScanner();
				if (scanner != null)
				{
					ZXing.Result result = await scanner.Scan();
					if (result != null)
					{
						if (!String.IsNullOrEmpty(result.Text))
						{
							string[] split = result.Text.Split('|');
							if (split.Length == 4)
							{
								AppData data = (AppData)BindingContext;
								if (data != null)
								{
									data.Server = split[0];
									data.UserName = split[1];
									data.Database = split[2].ToUpper();
									data.Terminal = split[3];
									this.InvalidateMeasure();
									Server.Unfocus();
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				await rootPage.HandleError(ex.Message, "", "", "", ex);
			}
		}
		/// <summary>
		/// Accepts the same four-part text through a popup; only one ScanDialogView popup is pushed
		/// at a time, and an empty result from Cancel leaves the data unchanged.
		/// </summary>
		async void ShowScanDialog(System.Object sender, EventArgs args)
		{
			this.InputTransparent = true;

			ScanDialogView content = new ScanDialogView(true);
			content.WidthRequest = this.Width;
			PopupDialog<string> popup = new PopupDialog<string>(content);

			content.CancelButtonEventHandler += (object send, EventArgs obj) =>
			{
				this.InputTransparent = true;
				popup.PageClosedTaskCompletionSource.SetResult("");
				this.InputTransparent = false;
			};
			content.ScanResultEventHandler += (object result, EventArgs obj) =>
			{
				this.InputTransparent = true;
				popup.PageClosedTaskCompletionSource.SetResult((string)result);
				this.InputTransparent = false;
			};

			try
			{
				if (!PopupNavigation.Instance.PopupStack.Any(x => x.Content.GetType() == typeof(ScanDialogView)))
				{
					await PopupNavigation.Instance.PushAsync(popup, true);
					string option = await popup.PageClosedTask;
					if (!string.IsNullOrEmpty(option))
					{
						string[] split = option.Split('|');
						if (split.Length == 4)
						{
							AppData data = (AppData)BindingContext;
							if (data != null)
							{
								data.Server = split[0];
								data.UserName = split[1];
								data.Database = split[2].ToUpper();
								data.Terminal = split[3];
								this.InvalidateMeasure();
							}
						}
					}
					await PopupNavigation.Instance.PopAsync(true);
				}
				this.InputTransparent = false;
			}
			catch (Exception ex)
			{
				await rootPage.HandleError(ex.Message, "", "", "", ex);
			}

		}

		/// <summary>
		/// Login is fully opaque when enabled and at half opacity otherwise.
		/// </summary>
		async Task<string> Common_TextChanged(System.Object sender, TextChangedEventArgs e)
		{
			Login.IsEnabled = InfoComplete();
			Login.Opacity = Login.IsEnabled ? 1.0 : .50;
			return e.NewTextValue;
		}

		/// <summary>
		/// Returns false when called from the EULA accept command or when the EULA was accepted
		/// before; returns true both when the EULA is now displayed and when its download returned
		/// null, which stops the login.
		/// </summary>
		async Task<bool> ProcessEula(System.Object sender)
		{
			if (sender == Eula)
			{
				return false;
			}

			bool hasBeenSeen = false;

			if (!Application.Current.Properties.ContainsKey("EulaAccepted") || !(bool)Application.Current.Properties["EulaAccepted"])
			{
				Eula.PDFStream = await rootPage.Service.DownloadEulaPDF();
				if (Eula.PDFStream != null)
				{
                    Eula.IsVisible = true;
                    ShowHideBusy(false);
                    hasBeenSeen = true;
				}
				else
				{
					ShowHideBusy(false);
					return true;
				}
			}
			return hasBeenSeen;
		}

		async void Server_Unfocused(System.Object sender, EventArgs args)
		{
			try
			{
				// The running indicator doubles as a guard against starting a second lookup while
				// one is in progress.
				if (!ActivityIndicator.IsRunning && BindingContext != null && Service != null && Server.FieldValue != null)
				{
					ActivityIndicator.IsVisible = true;
					ActivityIndicator.IsRunning = true;
					if (Application.Current.Properties.ContainsKey("Database"))
					{
						Database.Text = (string)Application.Current.Properties["Database"];
					}
					else
					{
						// The picker runs its own indicator and skips the lookup while this one runs.
						ActivityIndicator.IsRunning = false;
						ShowDatasourceOptions(sender, args);
					}
				}
				ActivityIndicator.IsVisible = false;
				ActivityIndicator.IsRunning = false;
			}
			catch (Exception error)
			{
				await rootPage.HandleError(error.Message, "", "", "", error);
			}
		}



		private void Database_Selected(System.Object sender, EventArgs args)
		{
		}


		/// <summary>
		/// Skipped while the indicator runs. Fetches the data sources and offers their keys:
		/// several open a picker, exactly one is chosen without asking, none leaves the field
		/// empty.
		/// </summary>
		async void ShowDatasourceOptions(System.Object sender, EventArgs eventArgs)
		{
			this.InputTransparent = true;
			EntryNoKeyboard.FocusEntry();
			if (!ActivityIndicator.IsRunning)
			{
				ShowHideBusy(true);
				String option = "";
				AppData appdata = (AppData)BindingContext;
				MFGSMData mdata = appdata.GetMFGServiceManagerData();
				Service.SetServiceManagerData(mdata);
				try
				{
					if (!string.IsNullOrEmpty(appdata.Server))
					{
						Dictionary<string, string> datasourcesDictionary = null;
						try
						{
							datasourcesDictionary = await Service.GetLoginDataSources();
						}
						catch (Exception error)
						{
							// A failed lookup reports the error and ends here, so the database
							// field keeps its previous text.
							await rootPage.HandleError(error.Message, "", "", "", error, false);
							ShowHideBusy(false);
							return;
						}
						List<string> options = datasourcesDictionary.Keys.ToList();
						if (options.Count > 1)
						{
							OptionsView content = new OptionsView(options, null, Languages.SelectADatasource);


							PopupDialog<string> popup = new PopupDialog<string>(content);
							popup.BackgroundColor = Color.Transparent;
							content.OptionEventHandler += (object str, EventArgs obj) =>
							{
								popup.PageClosedTaskCompletionSource.SetResult((string)str);
							};
							DimBackground(true);
							// If an options popup is already open, no second one is pushed and the
							// option stays empty.
							if (!PopupNavigation.Instance.PopupStack.Any(x => x.Content.GetType() == typeof(OptionsView)))
							{
								await PopupNavigation.Instance.PushAsync(popup, true);
								option = await popup.PageClosedTask;
								await PopupNavigation.Instance.PopAsync(true);
							}
						}
						else if (options.Count == 1)
						{
							option = options[0];
						}
						// Picking Cancel clears the field instead of storing the word.
						if (option == Languages.Cancel)
						{
							option = "";
						}
						// Setting the text fires TextChanged, which updates the Login button.
						Database.Text = option;
					}
				}
				catch (Exception error)
				{
					string message = error.Message;
					// Any error message containing an underscore is replaced by the localized URL
					// underscore error.
					if (message.Contains("_"))
					{
						message = Languages.UrlUnderscoreError;
					}
					await rootPage.HandleError(message, "", "", "", error, false);
					DimBackground(true);
				}
				this.InputTransparent = false;
				ShowHideBusy(false);
				DimBackground(false);
			}
			EntryNoKeyboard.Unfocus();
		}

		/// <summary>
		/// The hardware back button quits the app instead of popping this page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			Application.Current.Quit();
			return true;
		}


		/// <summary>
		/// A new ConnectionPage carrying the root page's AppData is inserted beneath this one and
		/// this page is popped, so the rebuilt page reads the new culture in its constructor.
		/// </summary>
		async Task ShowLanguageOptions()
		{

			ChangeLanguagePage languagePage = new ChangeLanguagePage();

			string result = await languagePage.Language(Navigation);

			if (result != Languages.Cancel)
			{
				await rootPage.ChangeLocalization(result, async () =>
				{
					AppData data = appdata;
					Device.BeginInvokeOnMainThread(() =>
					{
						Application.Current.MainPage.Navigation.InsertPageBefore(new ConnectionPage() { BindingContext = data }, this);
						Application.Current.MainPage.Navigation.PopAsync();
					});
				});
			}

		}
		/// <summary>
		/// Same flow as the parameterless overload, with an event-handler signature.
		/// </summary>
		async void ShowLanguageOptions(System.Object sender, EventArgs args)
		{
		    
			ChangeLanguagePage languagePage = new ChangeLanguagePage();

			string result = await languagePage.Language(Navigation);

			if (result != Languages.Cancel)
			{
				await rootPage.ChangeLocalization(result, async () =>
				{
					AppData data = appdata;
					Device.BeginInvokeOnMainThread(() =>
					{
						Application.Current.MainPage.Navigation.InsertPageBefore(new ConnectionPage() { BindingContext = data }, this);
						Application.Current.MainPage.Navigation.PopAsync();
					});
				});
			}

		}

		/// <summary>
		/// Fades the dimmer to 0.1 or 0 opacity over 250 ms; it is made visible before fading in
		/// and hidden only after fading out.
		/// </summary>
		async Task DimBackground(bool dim)
		{
			if (dim)
			{
				ScreenDimmer.IsVisible = true;
				await ScreenDimmer.FadeTo(.1, 250);
			}
			else
			{
				await ScreenDimmer.FadeTo(0, 250);
				ScreenDimmer.IsVisible = false;
			}
		}
	}
}
