namespace ECR.ServiceReference
{
    using System.Runtime.Serialization;

    /// <summary>
    /// Data types of the IProductionService contract (a register and an action on it). Nothing in
    /// the program calls the service.
    /// </summary>
    [DataContract]
    public class ECR
    {
    }

    [DataContract]
    public class ECRAction
    {
    }
}
