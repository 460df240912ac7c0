// Stand-in for Xamarin.Essentials (not usable here): where the stand-in device keeps the app's data (also the
// Raygun stand-in's log).
using System;
using System.IO;

namespace Xamarin.Essentials
{
    public static class StandInFolders
    {
        /// <summary>The app data folder: LocalApplicationData/BrineVio (on Linux $XDG_DATA_HOME or ~/.local/share).</summary>
        public static string AppData
        {
            get
            {
                var path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "BrineVio");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>The app cache folder, where picked and captured photos are copied to.</summary>
        public static string Cache
        {
            get
            {
                var path = Path.Combine(AppData, "cache");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }
}
