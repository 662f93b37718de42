/*
 * Holds two independent strings, DisplayValue and DataValue, behind plain properties; nothing
 * links or validates them, and both start null.
 */
namespace EleCasRegCom
{
    public class DataSourceClass
    {
        private string _DisplayValue;
        private string _DataValue;

        public string DisplayValue
        {
            get { return _DisplayValue; }
            set { _DisplayValue = value; }
        }

        public string DataValue
        {
            get { return _DataValue; }
            set { _DataValue = value; }
        }

        public DataSourceClass()
        {

        }
    }
}
