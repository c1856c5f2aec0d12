// Stand-in for Xamarin.Essentials Launcher, as Utils uses it (OpenURL, MessageContact,
// SendErrorReport): the device "opens" the URL or mailto: by printing it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public static class Launcher
    {
        public static Task OpenAsync(string uri)
        {
            Console.WriteLine("[device] open " + uri);
            return Task.CompletedTask;
        }

        public static Task OpenAsync(Uri uri) => OpenAsync(uri.OriginalString);
    }
}
