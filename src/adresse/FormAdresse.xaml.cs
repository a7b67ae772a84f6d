/*
 * Shows the postal addresses and contact details of the person whose full name is held in the
 * window's Tag, in a two-column grid built in code once the window has loaded. The Loaded handler
 * reads address rows joined to their country row. For each address it adds one grid row. The left
 * column is a button with the formatted postal address, which copies it to the clipboard and
 * closes the window. The right column is a stack with an e-mail button that opens a mailto link
 * and closes the window, followed by that address's phone numbers from a second query. The caller
 * must set Tag before the window loads, because both the title and the query read it.
 */
using Iamlcs;
using System;
using System.Data;
using System.Diagnostics;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace torriVan
{
    /// <summary>
    /// Interaction logic for formAdresse.xaml
    /// </summary>
    public partial class formAdresse : Window
    {
        public formAdresse()
        {
            InitializeComponent();
            // Work is deferred to Loaded so that a caller can set Tag after construction and
            // before the window is shown.
            Loaded += personne_Loaded;
        }

        public void personne_Loaded(object sender, RoutedEventArgs e)
        {
            // Tag must be non-null here, or ToString throws before any query runs.
            Title = Tag.ToString();
            SQL ma_bdd = new SQL("AlphaII");
            // The name is matched with LIKE against "family given", so wildcards in Tag can match
            // several people, each giving its own grid row. Single quotes are doubled so a name
            // containing an apostrophe stays inside the string literal.
            ma_bdd.CommandText = "select * from sdAdr inner join pgPay on sdAdr.sdAdrIdpgPay=pgPay.pgPayID where sdAdrNomFamille + ' ' + sdAdrPrenom like '" + Tag.ToString().Replace("'", "''") + "'";
            var dta = ma_bdd.GetDataTable();
            Grid datagrid = new Grid();
            ColumnDefinition adresseColumn = new ColumnDefinition();
            datagrid.ColumnDefinitions.Add(adresseColumn);
            ColumnDefinition numerosColumn = new ColumnDefinition();
            datagrid.ColumnDefinitions.Add(numerosColumn);

            RowDefinition rowDefinition;
            // One RowDefinition is created per result row up front, so the rownumber used below
            // always points to an existing grid row.
            for (int i = 0; i < dta.Rows.Count; i++)
            {
                rowDefinition = new RowDefinition();
                datagrid.RowDefinitions.Add(rowDefinition);
            }

            int rownumber = 0;
            foreach (DataRow row in dta.Rows)
            {
                Button adresse = new Button();
                adresse.Padding = new Thickness(3);
                adresse.Margin = new Thickness(3);
                adresse.HorizontalContentAlignment = HorizontalAlignment.Left;
                adresse.Background = Brushes.White;
                StringBuilder adressepostale = new StringBuilder();
                adressepostale.Append(row["sdAdrPref"].ToString() + " " + row["sdAdrPrenom"].ToString() + " " + row["sdAdrNomFamille"].ToString());
                if (row["sdAdrInstitution"].ToString().Length > 0) { adressepostale.Append("\n" + row["sdAdrInstitution"].ToString()); }
                if (row["sdAdrDepartement"].ToString().Length > 0) { adressepostale.Append("\n" + row["sdAdrDepartement"].ToString()); }
                if (row["sdAdrSuiteDepart"].ToString().Length > 0) { adressepostale.Append("\n" + row["sdAdrSuiteDepart"].ToString()); }
                adressepostale.Append("\n" + row["sdAdrRueNBte"].ToString());
                // Addresses whose French country name contains "belgique" end with the postal
                // code/town line alone. Any other address gets the country prefix before that line
                // and an upper-cased country line after it; for example, prefix P and town line C
                // give "P - C" and then the country name in capitals.
                if (!row["pgPayNomFr"].ToString().Contains("belgique"))
                {
                    adressepostale.Append("\n" + row["pgPayPfx"].ToString() + " - " + row["sdAdrCpostVille"].ToString());
                    adressepostale.Append("\n" + row["pgPayNomFr"].ToString().ToUpper());
                }
                else
                {
                    adressepostale.Append("\n" + row["sdAdrCpostVille"].ToString());
                }
                adresse.Content = adressepostale.ToString();
                adresse.Tag = adressepostale.ToString();
                adresse.ToolTip = "Copier cette adresse dans le presse-papiers";
                adresse.Click += (sender2, e2)
                                => {
                                    // "\n" is converted to Environment.NewLine so the pasted text
                                    // keeps its line breaks in programs that expect CRLF.
                                    Clipboard.SetText(adressepostale.ToString().Replace("\n", Environment.NewLine));
                                    this.Close();
                                };
                Grid.SetColumn(adresse, 0);
                Grid.SetRow(adresse, rownumber);
                datagrid.Children.Add(adresse);

                // The same SQL object is reused for each address's phone query, with the numbers
                // ordered by xaTelRang.
                ma_bdd.CommandText = "select * from xaTel where xaTelIDsdAdr=" + row["sdAdrID"].ToString() + " order by xaTelRang";
                var dtb = ma_bdd.GetDataTable();
                StackPanel numerotels = new StackPanel();
                numerotels.Orientation = Orientation.Vertical;
                numerotels.Margin = new Thickness(3);
                Button email = new Button();
                // The e-mail button is added even when sdAdrEmail is empty. Each click handler
                // captures its own foreach row, so it opens the mailto link for that address.
                email.Content = row["sdAdrEmail"].ToString();
                email.Foreground = Brushes.Blue;
                email.Click += (sender2, e2)
                                => {
                                    Process process = new Process();
                                    process.StartInfo.FileName = "mailto:" + row["sdAdrEmail"].ToString();
                                    process.StartInfo.UseShellExecute = true;
                                    process.Start();
                                    this.Close();
                                };
                numerotels.Children.Add(email);
                foreach (DataRow rowdtb in dtb.Rows)
                {
                    Label numero = new Label();
                    numero.Content = rowdtb["xaTelTexte"].ToString();
                    numerotels.Children.Add(numero);
                }
                Grid.SetColumn(numerotels, 1);
                Grid.SetRow(numerotels, rownumber);
                datagrid.Children.Add(numerotels);
                rownumber++;
            }
            personneAdresses.Children.Add(datagrid);
            // Height follows the number of address rows, while the width stays as designed.
            this.SizeToContent = SizeToContent.Height;
        }
    }
}
