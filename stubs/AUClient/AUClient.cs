// Stand-in for AUClient.exe, the updater client that UpdateRunner starts as "AUClient.exe CheckBackground"
// in the program's folder. It installs the build after the version in ClientUpdateStatus.xml from the update
// server named by its own appSettings key UpdatePath: the files listed in <build>/UpdateConfig.xml are
// downloaded into AutoUpdateFiles\, then moved into the folder (a new AUClient.exe to Temp\AUClient.exe,
// where UpdateRunner swaps it in), and the new version is recorded in ClientUpdateStatus.xml.
using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Xml;

namespace AUClient
{
    static class Program
    {
        static int Main(string[] args)
        {
            XmlDocument status = new XmlDocument();
            status.Load("ClientUpdateStatus.xml");
            XmlNode versionNode = status.SelectSingleNode("//ApplicationVersion");
            string[] parts = versionNode.InnerText.Split('.');
            string build = ConfigurationManager.AppSettings["UpdatePath"] + parts[0] + "." + parts[1] + "." + (Int32.Parse(parts[2]) + 1) + "/";

            WebClient client = new WebClient();
            XmlDocument config = new XmlDocument();
            try
            {
                config.LoadXml(client.DownloadString(build + "UpdateConfig.xml"));
            }
            catch (WebException)
            {
                return 1;
            }

            XmlNodeList files = config.SelectNodes("//*[@Size]");
            Directory.CreateDirectory("AutoUpdateFiles");
            foreach (XmlElement file in files)
            {
                string name = file.GetAttribute("Name");
                client.DownloadFile(build + name, Path.Combine("AutoUpdateFiles", name));
            }
            foreach (XmlElement file in files)
            {
                string name = file.GetAttribute("Name");
                string target = name;
                if (name == "AUClient.exe")
                {
                    Directory.CreateDirectory("Temp");
                    target = "Temp\\AUClient.exe";
                }
                File.Delete(target);
                File.Move(Path.Combine("AutoUpdateFiles", name), target);
            }
            Directory.Delete("AutoUpdateFiles", true);

            versionNode.InnerText = config.SelectSingleNode("//UpdateVersion").InnerText;
            status.Save("ClientUpdateStatus.xml");
            return 0;
        }
    }
}
