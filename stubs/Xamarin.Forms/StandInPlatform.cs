// Stand-in for the phone head's side of Xamarin.Forms: the hook through which stubs/Platform drives the app.
using System;
using System.Threading.Tasks;

namespace Xamarin.Forms
{
    public static class StandInPlatform
    {
        // Device.RuntimePlatform returns this.
        public static string RuntimePlatform { get; set; } = "Android";

        // The UI loop; MainThread/Device.BeginInvokeOnMainThread post here (run inline when null).
        public static Action<Action> Post { get; set; }

        // (page, title, message, accept (null for the 3-argument form), cancel) → answer; Page.DisplayAlert calls it.
        public static Func<Page, string, string, string, string, Task<bool>> Alert { get; set; }

        // Xamarin.Essentials.Connectivity.NetworkAccess is Internet when true, None when false.
        public static bool Online { get; set; } = true;

        public static void Start(Application application) => application?.SendStart();
        public static void Sleep(Application application) => application?.SendSleep();
        public static void Resume(Application application) => application?.SendResume();

        // The page shown: top of the modal stack, else MainPage; then the current tab and top of the navigation stack.
        public static Page TopPage()
        {
            var chain = Application.ShownChain(Application.Current);
            return chain.Count > 0 ? chain[chain.Count - 1] : null;
        }

        internal static void RunOnUiThread(Action action)
        {
            if (action == null) return;
            var post = Post;
            if (post == null) action();
            else post(action);
        }
    }
}
