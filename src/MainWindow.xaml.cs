using Iamlcs;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace torriVan
{
    /// <summary>
    /// Logique d'interaction pour MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                this.Title += System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString();
            }
            else
            {
                this.Title += " x.x.x.x";
            }
#if DEBUG
            if (!System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
            {
                Properties.Settings.Default.pwdTorecall = "PASSWORD_PLACEHOLDER";
                Properties.Settings.Default.archivesIsVisible = true;
                Properties.Settings.Default.aspasiaIsVisible = true;
                Properties.Settings.Default.aspasiaTOIsVisible = true;
                Properties.Settings.Default.indicatageIsVisible = true;
                Properties.Settings.Default.newsletterIsVisible = true;
                Properties.Settings.Default.adressesIsVisible = true;
            }
#endif
            if (Properties.Settings.Default.pwdTorecall.Length > 0)
            {
                identification(Properties.Settings.Default.pwdTorecall);
            }
            else
            {
                passwordText.Focus();
            }
            if (Properties.Settings.Default.folderIndicatage.Length == 0)
            {
                Properties.Settings.Default.folderIndicatage = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            }
            if (Properties.Settings.Default.folderArchives.Length == 0)
            {
                Properties.Settings.Default.folderArchives = ExtensionsMethods.StationSpecialsFolders("Archives");
            }
        }

        private void buttonIdentification_Click(object sender, RoutedEventArgs e)
        {
            if (passwordText.Password.Length > 0)
            {
                if (!identification(passwordText.Password))
                {
                    MessageBox.Show("Le mot de passe est incorrect", "dox@ML", MessageBoxButton.OK, MessageBoxImage.Information);
                    passwordText.Password = "";
                    passwordText.Focus();
                }
            }
        }

        bool identification(string password)
        {
            SQL ma_bdd = new SQL("AlphaII");
            ma_bdd.CommandText = "select suGenInitiales,suGenID,suGenFirstName + ' ' + suGenName as nom, suGenHebdo, suGenGrp, suGenDirection, suGenEncodageLevel  from suGen where suGenHoraire='" + password.Replace("'", "''") + "'";
            var dtb = ma_bdd.GetDataTable();
            if (dtb.Rows.Count > 0)
            {
                Application.Current.Properties["initiales"] = dtb.Rows[0]["suGenInitiales"].ToString();
                Application.Current.Properties["login"] = dtb.Rows[0]["suGenID"].ToString();
                Application.Current.Properties["nom"] = dtb.Rows[0]["nom"].ToString();
                Application.Current.Properties["hebdo"] = dtb.Rows[0]["suGenHebdo"].ToString();
                Application.Current.Properties["direction"] = dtb.Rows[0]["suGenDirection"].ToString();
                Application.Current.Properties["droits_db"] = dtb.Rows[0]["suGenGrp"].ToString();
                Application.Current.Properties["enclev"] = dtb.Rows[0]["suGenEncodageLevel"].ToString();
                var vF = new formSelection();
                vF.Show();
                this.Close();
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}
