// Stand-in for the phone: the phone head's start-up (the Android MainActivity) — starts the stand-in platform and the app.
using System;
using IdentityModel.OidcClient.Browser;
using SymeVex;
using SymeVex.Interfaces;
using SymeVex.Platform;
using Xamarin.Forms;

namespace SymeVex.Host
{
    public static class Program
    {
        // dotnet run --project host/SymeVex.Host -- [portal url] [--user NAME] [--password PASSWORD]
        public static void Main(string[] args)
        {
            string url = "http://127.0.0.1:5080";
            ConsoleBrowser.User = ConsoleBrowser.Password = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--user" && i + 1 < args.Length) ConsoleBrowser.User = args[++i];
                else if (args[i] == "--password" && i + 1 < args.Length) ConsoleBrowser.Password = args[++i];
                else if (!args[i].StartsWith("--")) url = args[i];
            }
            url = url.TrimEnd('/');

            StandInPlatform.RuntimePlatform = Device.Android;
            Constants.AuthorityUri = url + "/authorizationserver/";
            Constants.ApiUri = url + "/ResourceApi/";
            Bootstrap.Begin(() => new DeviceInstallationService());
            DependencyService.Register<IBrowser, ConsoleBrowser>();
            DependencyService.Register<IToolbarItemBadgeService, ToolbarItemBadgeService>();

            Screen.Run(() => new App(), Console.In, Console.Out);
        }
    }
}
