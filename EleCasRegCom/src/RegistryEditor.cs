/*
 * Reads and writes string settings in one registry key under HKEY_LOCAL_MACHINE, using each
 * RegistryKeyName's enum name as the value name.
 */
using System;
using Microsoft.Win32;

namespace EleCasRegCom
{
    public  class RegistryEditor
    {
        private RegistryKey localMachineSoftwareBrarilorGroupECR;
        public RegistryEditor()
        {

            // A pointer size of 8 means a 64-bit process, which then names the Wow6432Node path
            // itself. CreateSubKey opens the key or creates it, and needs write access to
            // HKEY_LOCAL_MACHINE.
            if(IntPtr.Size == 8)
                localMachineSoftwareBrarilorGroupECR = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Wow6432Node\Brarilor Group\ECR");
            else  localMachineSoftwareBrarilorGroupECR = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"Software\Brarilor Group\ECR");
        }

        public  string ReadSettings(RegistryKeyName KeyName)
        {
            // A missing value returns ""; a value stored as a non-string type makes the cast
            // throw.
            string readValue = (string)localMachineSoftwareBrarilorGroupECR.GetValue(KeyName.ToString(), "");
            return readValue;
        }
        public  void WriteSettings(RegistryKeyName KeyName, string KeyValue)
        {
            localMachineSoftwareBrarilorGroupECR.SetValue(KeyName.ToString(), KeyValue);
        }

         /// <summary>
         /// After this call the key is closed, so later reads or writes on this instance throw.
         /// </summary>
         public void CloseSettings()
        {
            localMachineSoftwareBrarilorGroupECR.Close();
        }
         
    }
}
