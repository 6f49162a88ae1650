/*
 * Creates the V6 client's .config file in the install directory from an InstallParam. Write
 * deletes any previous file and then writes the configuration root with a runtime section followed
 * by appSettings. WriteAppSetting emits each entry as an add element with key and value
 * attributes, under the same file name V6ConfigReader searches for. Any failure is rethrown as a
 * single ApplicationException carrying the cause.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Diagnostics;

namespace Albenor.Common.Update.Source
{
	internal class V6ConfigWriter
	{
		public void Write (InstallParam param)
		{
			try
			{
				string configFile = Path.Combine (param.Verzeichnis, "Albenor.V6.Client.Windows.exe.config");
				Updater.DeleteFile (configFile);

				Trace.WriteLine (String.Format ("{0} wird erstellt ...", Path.GetFileName (configFile)));
				using (FileStream stm = File.Create (configFile))
				using (XmlTextWriter writer = new XmlTextWriter (stm, Encoding.UTF8))
				{
					writer.Formatting = Formatting.Indented;
					// Passing true writes standalone="yes" into the XML declaration.
					writer.WriteStartDocument (true);
					writer.WriteStartElement ("configuration");
					WriteRuntime (writer);
					WriteAppSettings (writer, param);
					writer.WriteEndElement ();
					writer.WriteEndDocument ();
					writer.Flush ();
				}
			}
			catch (Exception ex)
			{
				throw new ApplicationException ("Die Konfigurationsdatei konnte nicht erstellt werden.", ex);
			}
		}

		private void WriteRuntime (XmlTextWriter writer)
		{
			writer.WriteStartElement ("runtime");

			writer.WriteStartElement ("legacyUnhandledExceptionPolicy");
			writer.WriteStartAttribute ("enabled");
			// Enabling legacyUnhandledExceptionPolicy restores the older .NET rule, under which an
			// unhandled exception on a non-main thread does not end the process.
			writer.WriteValue ("true");
			writer.WriteEndAttribute ();

			writer.WriteEndElement ();
			writer.WriteEndElement ();
		}

		private void WriteAppSettings (XmlTextWriter writer, InstallParam param)
		{
			writer.WriteStartElement ("appSettings");

			WriteAppSetting (writer, "ServerLookup", "aktiv");
			WriteAppSetting (writer, "Kunde", param.Kunde);
			WriteAppSetting (writer, "Login", param.Login);
			// V6Manager is the only optional entry; Kunde, Login and Server are written even when
			// empty.
			if (!String.IsNullOrEmpty (param.V6Manager))
			{
				WriteAppSetting (writer, "V6Manager", param.V6Manager);
			}
			WriteAppSetting (writer, "Server", param.TcpChannel);

            WriteAppSetting (writer, "AutomaticUpdates", "True");
            WriteAppSetting (writer, "UpdateServer", "http://downloads.example/download/");

			if (param.TerminalServerModus)
			{
				WriteAppSetting (writer, "ComputerName", "%USERNAME%");
				WriteAppSetting (writer, "ComputerKennung", "client");
			}

			writer.WriteEndElement ();
		}

		private static void WriteAppSetting (XmlTextWriter writer, string key, string value)
		{
			// Entries with empty keys are dropped, and a null value becomes an empty string, so
			// the reader later gets "" rather than null.
			if (String.IsNullOrEmpty (key))
				return;

			writer.WriteStartElement ("add");
			writer.WriteStartAttribute ("key");
			writer.WriteValue (key);
			writer.WriteEndAttribute ();
			writer.WriteStartAttribute ("value");
			writer.WriteValue (value ?? "");
			writer.WriteEndAttribute ();
			writer.WriteEndElement ();
		}
	}
}
