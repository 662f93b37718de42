namespace ECR.ServiceReference {
    using System.Xml.Serialization;
    using System.ServiceModel;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "3.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference.IProductionService")]
    public interface IProductionService
    {
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductionService/GetData", ReplyAction="http://tempuri.org/IProductionService/GetDataResponse")]
        string GetData(int value);

        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IProductionService/InsertECRAction", ReplyAction="http://tempuri.org/IProductionService/InsertECRActionResponse")]
        string InsertECRAction(ECR ecr, ECRAction action) ;
    }
}
