/*
 * Sign-up screen opened from Login. It registers the entered account, then signs in with the same
 * trimmed credentials. When the login reply is either the success or the expired-credit text, it
 * stores the user in MainActivity.User and opens the payment dialog. The payment dialog and the
 * MyJSInterface bridge work as on the login screen: the chosen option's confirmation page loads in
 * a WebView whose script can call ViewPolicy to open MainActivity. Each network step is gated by
 * checkConnection and shows a progress dialog while it waits.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using Android.App;
using Android.Widget;
using Android.OS;
using Android.Webkit;
using Android.Content;
using Android.Net;
using Android.Runtime;
using Android.Views;
using Java.Interop;
using sollelor.mobile.mbd.Droid.Helpers;
using System.Linq;

namespace sollelor.mobile.mbd.Droid
{
    [Activity(Label = "The Mobile Directory", Icon = "@drawable/launcher")]
    public class Register : Activity
    {
        EditText txtUsername, txtPassword, txtEmail, txtPhone, txtConfirmPassword;
        Button btnRegister;
        ProgressDialog progressDialog;
        MBDWebClient _client;
        ConnectivityManager connectivityManager;
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.Register);

            _client = new MBDWebClient();
            // Must be set before checkConnection runs at the end of OnCreate.
            connectivityManager = (ConnectivityManager)GetSystemService(ConnectivityService);

            txtUsername = FindViewById<EditText>(Resource.Id.txtRegUsername);
            txtEmail = FindViewById<EditText>(Resource.Id.txtRegEmail);
            txtConfirmPassword = FindViewById<EditText>(Resource.Id.txtRegConfirmPassword);
            txtPassword = FindViewById<EditText>(Resource.Id.txtRegPassword);
            txtPhone = FindViewById<EditText>(Resource.Id.txtRegPhone);

            btnRegister = FindViewById<Button>(Resource.Id.btnReg);
            btnRegister.Click += BtnRegister_Click;

            // Shows the offline alert when the screen opens; the handler checks again on each tap.
            checkConnection();
        }

        /// <summary>
        /// Same check as on the login screen: a null or disconnected active network counts as
        /// offline and triggers an alert before the method returns false.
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
                alert.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                alert.Create().Show();
            }
            return isOnline;
        }

        /// <summary>
        /// This is async void, so an exception from the sign-up or sign-in call is not returned to
        /// any caller. The progress dialog stays up if one is thrown.
        /// </summary>
        private async void BtnRegister_Click(object sender, EventArgs e)
        {
            if (checkConnection())
            {
                progressDialog = ProgressDialog.Show(this, "The Mobile Directory", "Signing up please wait...");
                // Email and phone are sent as separate arguments alongside the trimmed
                // credentials. Only the exact success reply continues to the login step.
                string response = await _client.RegisterAsync(new UserDTO { Username = txtUsername.Text.Trim(), Password = txtPassword.Text.Trim() }, txtEmail.Text.Trim(), txtPhone.Text.Trim());
                if (response == "success")
                {
                    progressDialog.Dismiss();
                    progressDialog = ProgressDialog.Show(this, "The Mobile Directory", "Authenticating please wait...");
                    // Signs in with the same trimmed values just registered, so MainActivity.User
                    // can be set without going back to the login screen.
                    UserDTO login = await _client.LoginAsync(new UserDTO { Username = txtUsername.Text.Trim(), Password = txtPassword.Text.Trim() });
                    progressDialog.Dismiss();
                    // Both replies lead to the payment dialog with no verify step. This comparison
                    // is case-sensitive, unlike the lowercased check on the login screen. Any
                    // other login reply ends the handler with no further dialog.
                    if (login.Payload == "Your credit has expired" || login.Payload == "Login successful")
                    {
                        // Set before the payment dialog because the confirmation address is built
                        // from MainActivity.User.ID when subscribe is tapped.
                        MainActivity.User = login;

                        AlertDialog.Builder builder = new AlertDialog.Builder(this);
                        var customView = LayoutInflater.Inflate(Resource.Layout.Payment, null);
                        builder.SetView(customView);
                        AlertDialog alert = builder.Create();
                        var sp = customView.FindViewById<Spinner>(Resource.Id.spnOptions);
                        var btnSubscribe = customView.FindViewById<Button>(Resource.Id.btnSubscribe);
                        List<UsageOptionDTO> opt;
                        try
                        {
                            // On an HTTP error the message is shown and the payment dialog is
                            // skipped; the progress dialog has already been dismissed above.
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
                        // One row per option, in the same order as opt. Example: Title Basic,
                        // DurationInDays 7, Amount 2.5 gives "Basic (7days) $2.50" under a
                        // US-dollar culture.
                        var list = opt.Select(ex => ex.Title + " (" + ex.DurationInDays + "days) " + ex.Amount.ToString("C")).ToList();
                        ArrayAdapter<string> adapter = new ArrayAdapter<string>(this, Android.Resource.Layout.SimpleSpinnerItem, list);
                        sp.Adapter = adapter;
                        btnSubscribe.Click += (o, s) =>
                        {
                            // Spinner rows follow the order of opt, so the selected position
                            // indexes the matching option.
                            var selectedOpt = opt[sp.SelectedItemPosition];
                            WebView myWebView = new WebView(this);
                            myWebView.Settings.JavaScriptEnabled = true;
                            myWebView.SetWebViewClient(new WebViewClient());
                            myWebView.AddJavascriptInterface(new MyJSInterface(this), "AndroidFunction");
                            myWebView.LoadUrl("https://portal.example/Home/Confirmation/" + MainActivity.User.ID + "?amt=" + selectedOpt.Amount + "&opt=" + selectedOpt.Id);
                            AlertDialog.Builder popupWindow = new AlertDialog.Builder(this);
                            popupWindow.SetView(myWebView);
                            AlertDialog alert2 = popupWindow.Create();
                            alert2.Show();

                            // Cleared after Show so the keyboard can open for the page's form
                            // fields inside this dialog.
                            alert2.Window.ClearFlags(WindowManagerFlags.AltFocusableIm);
                            alert2.Window.SetSoftInputMode(SoftInput.StateAlwaysVisible);
                        };
                        alert.Show();
                    }
                }
                else
                {
                    AlertDialog.Builder alert = new AlertDialog.Builder(this);
                    // A failed registration shows the server's reply text, after the progress
                    // dialog is closed.
                    alert.SetTitle("The Mobile Directory | Login");
                    alert.SetMessage(response);
                    alert.SetPositiveButton("Ok", (senderAlert, args) => { return; });
                    progressDialog.Dismiss();
                    alert.Create().Show();
                }
            }
        }

        /// <summary>
        /// Same bridge as on the login screen, exposed to the confirmation page as AndroidFunction.
        /// </summary>
        public class MyJSInterface : Java.Lang.Object
        {
            Context context;
            public MyJSInterface(Context context)
            {
                this.context = context;
            }

            /// <summary>
            /// Both attributes are needed for page script to call this method, which runs on the
            /// WebView's background thread.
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
