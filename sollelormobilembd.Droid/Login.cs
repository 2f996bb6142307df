/*
 * Launcher screen that signs a user in through the web client and routes them by the server's
 * reply text. After a network check, the login reply is stored in the static MainActivity.User,
 * which the verify call, the payment page and the other screens read. A successful login with a
 * passing verify opens MainActivity. A failed verify or an expired-credit reply opens a payment
 * dialog that lists usage options, and its subscribe button loads a confirmation page in a WebView
 * whose script can call MyJSInterface to move on to MainActivity. Any other reply is shown as an
 * alert.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Linq;
using Android.App;
using Android.OS;
using Android.Widget;
using Android.Support.V7.Widget;
using Android.Net;
using Android.Webkit;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Java.Interop;

namespace sollelor.mobile.mbd.Droid
{
    [Activity(Label = "The Mobile Directory", MainLauncher = true, Icon = "@drawable/launcher")]
    public class Login : Activity
    {
        EditText txtUsername, txtPassword;
        Button btnLogin, btnSignUp;
        /// <summary>
        /// Reused for each wait during sign-in: a new dialog is assigned before each request and
        /// dismissed before the next dialog or alert appears.
        /// </summary>
        ProgressDialog progressDialog;
        /// <summary>
        /// One client per activity instance, used for the login, verify and usage-option requests.
        /// </summary>
        MBDWebClient _client;
        /// <summary>
        /// Fetched once in OnCreate, but checkConnection reads its current active network on every
        /// call.
        /// </summary>
        ConnectivityManager connectivityManager;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Login);
            
            _client = new MBDWebClient();
            // Must be set before checkConnection runs at the end of OnCreate, since that method
            // dereferences it.
            connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);

            txtUsername = FindViewById<EditText>(Resource.Id.txtUsername);
            txtPassword = FindViewById<EditText>(Resource.Id.txtPassword);
            btnLogin = FindViewById<Button>(Resource.Id.btnSignin);
            btnSignUp = FindViewById<Button>(Resource.Id.btnSignUp);

            // Sign-up opens Register on top of this activity, which stays in the back stack.
            btnSignUp.Click += (e, s) =>
             {
                 Intent i = new Intent(this, typeof(Register));
                 this.StartActivity(i);
             };
            btnLogin.Click += BtnLogin_Click;
            // Run at start only for its offline alert; the result is ignored here, and
            // BtnLogin_Click checks again before each attempt.
            checkConnection();
        }

        /// <summary>
        /// Returns whether the active network is connected, and when it is not, shows an offline
        /// alert before returning false. A null ActiveNetworkInfo counts as offline.
        /// </summary>
        private bool checkConnection()
        {
            NetworkInfo activeConnection = connectivityManager.ActiveNetworkInfo;
            bool isOnline = (activeConnection != null) && activeConnection.IsConnected;
            if (!isOnline)
            {
                AlertDialog.Builder alert = new AlertDialog.Builder(this);
                alert.SetTitle("The Mobile Directory");
                alert.SetMessage("There is no network connection. Please make sure you are online to use the application!");
                // The button only closes the alert; nothing is retried.
                alert.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                alert.Create().Show();
            }
            return isOnline;
        }

        /// <summary>
        /// As on sign-up, the credentials are sent trimmed.
        /// </summary>
        private async void BtnLogin_Click(object sender, EventArgs e)
        {
            // When offline, the alert from checkConnection is the only feedback and no request is
            // made.
            if (checkConnection())
            {
                progressDialog = ProgressDialog.Show(this, "The Mobile Directory", "Authenticating please wait...");
                UserDTO response = await _client.LoginAsync(new UserDTO { Username = txtUsername.Text.Trim(), Password = txtPassword.Text.Trim() });
                // User is replaced before Payload is checked, so even a failed login overwrites
                // the static user that the payment page and the other screens read.
                MainActivity.User = response;
                // The success text must match exactly, including case; the expired-credit text
                // below is compared after lowercasing, and any other reply is shown to the user
                // unchanged.
                if (response.Payload == "Login successful")
                {
                    progressDialog.Dismiss();

                    progressDialog = ProgressDialog.Show(this, "The Mobile Directory", "Verifying please wait...");
                    // Verify takes the user that was just stored, so it must come after the
                    // assignment above. Any reply other than the success text leads to the payment
                    // dialog.
                    string verify = await _client.VerifyAsync(MainActivity.User);
                    progressDialog.Dismiss();
                    if(verify != "success")
                    {
                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        // Inflated with no parent because the dialog hosts it, so the spinner and
                        // subscribe button are looked up inside this view, not in the activity.
                        var customView = LayoutInflater.Inflate(Resource.Layout.Payment, null);
                        builder.SetView(customView);
                        AlertDialog alert = builder.Create();
                        var sp = customView.FindViewById<Spinner>(Resource.Id.spnOptions);
                        var btnSubscribe = customView.FindViewById<Button>(Resource.Id.btnSubscribe);
                        List<UsageOptionDTO> opt;
                        try
                        {
                            // Options are fetched before the dialog is shown. On an HTTP error the
                            // message appears and the handler returns without showing the payment
                            // dialog.
                            opt = await _client.GetUsageOptions();
                        }
                        catch (HttpRequestException ex)
                        {
                            AlertDialog.Builder error = new AlertDialog.Builder(this);
                            error.SetTitle("The Mobile Directory");
                            error.SetMessage(ex.Message);
                            error.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                            error.Create().Show();
                            return;
                        }
                        // Each option becomes one spinner row in the same order as opt, so a
                        // spinner position indexes opt directly. Example: Title Gold,
                        // DurationInDays 30, Amount 9.99 gives "Gold (30days) $9.99" under a
                        // US-dollar culture, because C formats with the current culture.
                        var list = opt.Select(ex => ex.Title + " (" + ex.DurationInDays + "days) " + ex.Amount.ToString("C")).ToList();
                        ArrayAdapter <string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, list);
                        sp.Adapter = adapter;
                        // The handler captures opt and the spinner, so each tap reads the
                        // selection made at that moment.
                        btnSubscribe.Click += (o, s) => {
                            var selectedOpt = opt[sp.SelectedItemPosition];
                            WebView myWebView = new WebView(this);
                            // JavaScript is needed for the page and for its calls into the
                            // AndroidFunction bridge. The plain WebViewClient makes links load
                            // inside this WebView instead of in an external browser.
                            myWebView.Settings.JavaScriptEnabled = true;
                            myWebView.SetWebViewClient(new WebViewClient());
                            myWebView.AddJavascriptInterface(new MyJSInterface(this), "AndroidFunction");
                            // The page receives the user ID, the chosen option's Amount and its
                            // Id. Example: user ID 42, Amount 9.99 and Id 3 give
                            // "42?amt=9.99&opt=3" when the current culture uses a dot decimal
                            // separator.
                            myWebView.LoadUrl("https://portal.example/Home/Confirmation/" + MainActivity.User.ID +"?amt="+selectedOpt.Amount+"&opt="+selectedOpt.Id);
                            AlertDialog.Builder popupWindow = new AlertDialog.Builder(this);
                            popupWindow.SetView(myWebView);
                            AlertDialog alert2 = popupWindow.Create();
                            alert2.Show();

                            // AlertDialog blocks the soft keyboard when its content has no
                            // text-editing view, and a WebView is not counted as one. Clearing the
                            // flag after Show lets the keyboard open for form fields in the page.
                            alert2.Window.ClearFlags(WindowManagerFlags.AltFocusableIm);
                            alert2.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
                        };
                        // Shown only after the adapter and the subscribe handler are in place.
                        alert.Show();
                    }
                    else
                    {
                        // Login is not finished here, so Back from MainActivity returns to this
                        // screen.
                        Intent i = new Intent(this, typeof(MainActivity));
                        this.StartActivity(i);
                    }
                    
                }
                else if(response.Payload.ToLower() == "your credit has expired")
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("The Mobile Directory");
                    alert.SetMessage(response.Payload);
                    // Async lambda: the usage options are fetched only after the user chooses to
                    // buy. A failed fetch is shown in an alert.
                    alert.SetPositiveButton("BUY MORE CREDIT",async (senderAlert, args) => {

                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        var customView = LayoutInflater.Inflate(Resource.Layout.Payment, null);
                        builder.SetView(customView);
                        AlertDialog alert2 = builder.Create();
                        var sp = customView.FindViewById<Spinner>(Resource.Id.spnOptions);
                        var btnSubscribe = customView.FindViewById<Button>(Resource.Id.btnSubscribe);
                        List<UsageOptionDTO> opt;
                        try
                        {
                            opt = await _client.GetUsageOptions();
                        }
                        catch (HttpRequestException ex)
                        {
                            AlertDialog.Builder error = new AlertDialog.Builder(this);
                            error.SetTitle("The Mobile Directory");
                            error.SetMessage(ex.Message);
                            error.SetPositiveButton("Ok", (o, s) => { return; });
                            error.Create().Show();
                            return;
                        }
                        var list = opt.Select(ex => ex.Title + " (" + ex.DurationInDays + "days) " + ex.Amount.ToString("C")).ToList();
                        ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, list);
                        sp.Adapter = adapter;
                        // Same subscribe flow as in the verify branch, but it closes over this
                        // lambda's own opt and spinner.
                        btnSubscribe.Click += (o, s) => {
                            var selectedOpt = opt[sp.SelectedItemPosition];
                            WebView myWebView = new WebView(this);
                            myWebView.Settings.JavaScriptEnabled = true;
                            myWebView.SetWebViewClient(new WebViewClient());
                            myWebView.AddJavascriptInterface(new MyJSInterface(this), "AndroidFunction");
                            myWebView.LoadUrl("https://portal.example/Home/Confirmation/" + MainActivity.User.ID + "?amt=" + selectedOpt.Amount + "&opt=" + selectedOpt.Id);
                            AlertDialog.Builder popupWindow = new AlertDialog.Builder(this);
                            popupWindow.SetView(myWebView);
                            AlertDialog alert3 = popupWindow.Create();
                            alert3.Show();

                            alert3.Window.ClearFlags(WindowManagerFlags.AltFocusableIm);
                            alert3.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
                        };
                        alert2.Show();
                    });
                    alert.SetNegativeButton("CANCEL", (senderAlert, args) => { return; });
                    // The authenticating dialog is closed only here, just before the alert, so it
                    // covers the whole wait for the login reply.
                    progressDialog.Dismiss(); 
                    alert.Create().Show();
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    alert.SetTitle("The Mobile Directory");
                    alert.SetMessage(response.Payload);
                    alert.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                    // For a failed login, the server's Payload text itself is the message.
                    progressDialog.Dismiss();  alert.Create().Show();
                }
            }
        }

        /// <summary>
        /// Object exposed to page scripts as AndroidFunction. It extends Java.Lang.Object so that a
        /// Java peer exists for the WebView to call, and it keeps the activity that created it so
        /// it can start the next screen.
        /// </summary>
        public class MyJSInterface : Java.Lang.Object
        {
            Context context;
            public MyJSInterface(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// JavascriptInterface makes the method callable from page script, and Export generates
            /// it as a Java method on the peer; without both, the page cannot reach it. WebView
            /// runs such calls on its own background thread, not on the UI thread.
            /// </summary>
            [Export, JavascriptInterface]
            public void ViewPolicy()
            {
                Intent i = new Intent(context, typeof(MainActivity));
                context.StartActivity(i);
                context.Dispose();
            }
        }
    }
}
