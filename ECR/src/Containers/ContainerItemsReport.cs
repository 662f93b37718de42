using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Screen that reads the items (PLU) sales report: one grid row per item with sales. The
    /// library asks for the records one by one ("T0") until the register answers D or E. It is the
    /// groups report screen over the items report.
    /// </summary>
    public class ContainerItemsReport : ContainerGroupsReport
    {
        public ContainerItemsReport()
            : base(CommandType.ItemsReport, "PLU", ECR.Properties.Resources.sIzvestajArtikli, ECR.Properties.Resources.sPLU,
                   ECR.Properties.Resources.sProcitajIzvestaj, ECR.Properties.Resources.sSaveArtikliRepFile, ECR.Properties.Resources.sGreskaRead + " ")
        {
        }

        /// <summary>
        /// A record is "T0;plu;...;quantity;amount;": the library takes the PLU from the front and
        /// keeps only records whose last two fields hold values.
        /// </summary>
        protected override object[] ReportRow(string[] odg)
        {
            return new object[] { odg[1], odg[odg.Length - 3], odg[odg.Length - 2] };
        }
    }
}
