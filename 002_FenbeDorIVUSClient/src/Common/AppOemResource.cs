/*
 * Holds the branding images shown across the client and picks their folder: the OEM folder named
 * by Resources.AppOem, or the XG folder otherwise. All six properties stay null until SetResource
 * runs, so it must be called before any view binds to them; calling it again replaces all six
 * images.
 */
namespace FenbeDor.IVUS.Client.Common
{
    public static class AppOemResource
    {
        /// <summary>
        /// Each template has one {0} placeholder, which SetResource fills with the folder name. For
        /// example, with oem false the background path ends in Resources/Images/XG/background.png.
        /// </summary>
        private static string _backgroundImage = "pack://application:,,,/Resources/Images/{0}/background.png";
        private static string _logoSmallImage = "pack://application:,,,/Resources/Images/{0}/logo_small.png";
        private static string _logo2Image = "pack://application:,,,/Resources/Images/{0}/logo2.png";
        private static string _loginImage = "pack://application:,,,/Resources/Images/{0}/login.png";
        private static string _listNoneImage = "pack://application:,,,/Resources/Images/{0}/list_none.png";
        private static string _ivuslistNoneImage = "pack://application:,,,/Resources/Images/{0}/ivuslist_none.png";

        public static System.Windows.Media.Imaging.BitmapImage BackgroundImage { get; private set; }
        public static System.Windows.Media.Imaging.BitmapImage LogoSmallImage { get; private set; }
        public static System.Windows.Media.Imaging.BitmapImage Logo2Image { get; private set; }
        public static System.Windows.Media.Imaging.BitmapImage LoginImage { get; private set; }
        public static System.Windows.Media.Imaging.BitmapImage ListNoneImage { get; private set; }
        public static System.Windows.Media.Imaging.BitmapImage IvuslistNoneImage { get; private set; }
        public static void SetResource(bool oem)
        {
            var path = oem ? Resources.AppOem : "XG";
            // All six images come from the same folder, so an OEM folder must supply every one of
            // these file names.
            BackgroundImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(string.Format(_backgroundImage, path)));
            LogoSmallImage = new System.Windows.Media.Imaging.BitmapImage(new System.Uri(string.Format(_logoSmallImage, path)));
            Logo2Image = new System.Windows.Media.Imaging.BitmapImage(new 
                System.Uri(string.Format(_logo2Image, path)));
            LoginImage = new System.Windows.Media.Imaging.BitmapImage(new 
                System.Uri(string.Format(_loginImage, path)));
            ListNoneImage = new System.Windows.Media.Imaging.BitmapImage(new 
                System.Uri(string.Format(_listNoneImage, path)));
            IvuslistNoneImage = new System.Windows.Media.Imaging.BitmapImage(new 
                System.Uri(string.Format(_ivuslistNoneImage, path)));
        }
        
    }
}
