/*
 * Fixed name strings for the splash, validation and launcher views; each property returns the same
 * literal on every call.
 */
using System;


namespace BrataNo.UserInterface.Views.Resources
{
    public static class ViewNames
    {
        public static String SplashScreenViewName
        {
            get { return "SplashScreenView"; }
        }
        public static String ValidationViewName
        {
            get { return "ValidationView"; }
        }
        public static String LauncherViewName
        {
            get { return "LauncherView"; }
        }
    }
}
