using EleCasRegCom;

namespace ECR.Containers
{
    /// <summary>
    /// Screen that reads the stand totals ("R3;i;"): the library asks for seven stands on DP500 and
    /// MP55LD and four on the other models, one grid row each. It is the groups report screen over
    /// the stand report.
    /// </summary>
    public class ContainerStandsReport : ContainerGroupsReport
    {
        public ContainerStandsReport()
            : base(CommandType.StandReport, "Stand", ECR.Properties.Resources.sStandsReport, ECR.Properties.Resources.sStand,
                   ECR.Properties.Resources.sProcitajStandReport, ECR.Properties.Resources.sSaveStandRepFile, ECR.Properties.Resources.sGreskaStandRepRead)
        {
        }
    }
}
