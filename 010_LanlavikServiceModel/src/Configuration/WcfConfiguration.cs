/*
 * Locates and reads WCF parameter files. GetWcfConfigurationParamPath picks the params directory
 * setting for the given side and turns it into a per-program, per-user folder through
 * GetWcfParamsDirectory. LoadWcfConfigurationParam reads binding settings from an XML file, and
 * BuildClientSpecificWcfApplicationConfigFilePath names a client config file inside such a folder.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Xml;
using Lanlavik.Configuration;
using Lanlavik.IO;
using Lanlavik.ServiceModel.Compression;

namespace Lanlavik.ServiceModel.Configuration
{
    internal static class WcfConfiguration
    {
        /// <summary>
        /// Needs the binding-configuration element somewhere under the root. Each binding under it
        /// needs name, compression type and message encoding type attributes; Enum.Parse reads the
        /// two types case-sensitively and throws on unknown values. A repeated binding name throws
        /// on Add.
        /// </summary>
        internal static Dictionary<string, BindingConfiguration> LoadWcfConfigurationParam(string wcfConfigFilePath)
        {
            var xmlDoc = new XmlDocument();
            xmlDoc.Load(wcfConfigFilePath);

            var bindingConfigurationNode = xmlDoc.DocumentElement.SelectSingleNode(".//" + ConstClass.ItemBindingConfiguration);
            var bindingConfigurationDictionnary = new Dictionary<string, BindingConfiguration>();
            var bindingNodeList = bindingConfigurationNode.SelectNodes(".//" + ConstClass.ItemBinding);
            foreach (XmlNode bindingNode in bindingNodeList)
            {
                var bindingNodeName = bindingNode.Attributes[ConstClass.AttributeName].Value;
                var bindingConfiguration = new BindingConfiguration();
                bindingConfiguration.CompressionType = (CompressionType)Enum.Parse(typeof(CompressionType), bindingNode.Attributes[ConstClass.AttributeCompressionType].Value);
                bindingConfiguration.MessageEncodingType = (MessageEncodingType)Enum.Parse(typeof(MessageEncodingType), bindingNode.Attributes[ConstClass.AttributeMessageEncodingType].Value);
                bindingConfigurationDictionnary.Add(bindingNodeName, bindingConfiguration);
            }
            return bindingConfigurationDictionnary;
        }

        internal static string GetWcfConfigurationParamPath(Side side)
        {
            object paramsDirectory = null;
            // Any side other than ServerSide reads the client setting.
            if (side == Side.ServerSide)
            {
                paramsDirectory = SetupParameters.Default.Service["ServicesParamsDirectoryPath"];
                if (paramsDirectory == null)
                {
                    throw new AppConfigKeyNotExistException(string.Format(
                        CultureInfo.InvariantCulture,
                        "La Clé 'ServicesParamsDirectoryPath' dans le fichier Parameter.Setup.config {0} n'existe pas.",
                        side.ToString()));
                }
            }
            else
            {
                paramsDirectory = SetupParameters.Default.Client["ApplicationParamsDirectoryPath"];
                if (paramsDirectory == null)
                {
                    throw new AppConfigKeyNotExistException(string.Format(
                        CultureInfo.InvariantCulture,
                        "La Clé 'ApplicationParamsDirectoryPath' dans le fichier Parameter.Setup.config {0} n'existe pas.",
                        side.ToString()));
                }
            }
            // When GetWcfParamsDirectory returns a rooted path, Path.Combine drops the assembly
            // path and returns that path unchanged.
            return Path.Combine(PathUtils.GetCurrentAssemblyPath(), GetWcfParamsDirectory(paramsDirectory.ToString()));
        }

        public static string GetWcfParamsDirectory(string paramsDirectory)
        {
            // A relative setting is resolved against this assembly's folder.
            if (!Path.IsPathRooted(paramsDirectory))
            {
                paramsDirectory = Path.Combine(PathUtils.GetCurrentAssemblyPath(), paramsDirectory);
            }
            var progrName = Process.GetCurrentProcess().ProcessName;
            return Path.Combine(paramsDirectory, "Wcf\\" + progrName + "\\" + Environment.UserName);
        }

        internal static string BuildClientSpecificWcfApplicationConfigFilePath(string pathConfig, string configName, ConfigurationType configType)
        {
            // Example: configName "Orders" and a configType printing as "Client" give
            // "Wcf.App.Orders_Client.Config" under pathConfig.
            return Path.Combine(pathConfig, string.Format(CultureInfo.InvariantCulture, "Wcf.App.{0}.Config", configName + "_" + configType));
        }
    }
}
