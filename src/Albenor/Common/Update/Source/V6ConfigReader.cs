/*
 * Finds the V6 client executable and loads the appSettings of its .config file into a dictionary
 * held by the static Instance. Initialize builds a fresh reader. Its DoInitialize asks
 * SearchApplication for the path, trying the argument, the command line, the current directory and
 * its parent in turn. GetValue then serves lookups. Read errors are only traced, never thrown.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Diagnostics;
using System.IO;

namespace Albenor.Common.Update.Source
{
	/// <summary>
	/// Liest die V6-Konfigurationsdatei
	/// </summary>
	internal class V6ConfigReader
	{
		/// <summary>
		/// Singleton-Instanz.
		/// </summary>
		public static V6ConfigReader Instance { get; private set; }

		/// <summary>
		/// Liest die Konfigurationsdatei des V6-Clients und
		/// legt das Ergebnis in Instance ab.
		/// </summary>
		public static void Initialize (BackgroundContext bw)
		{
			Initialize (bw, null);
		}

		/// <summary>
		/// Each call replaces Instance with a new reader; a null or empty appPath lets
		/// SearchApplication use its fallback sources.
		/// </summary>
		public static void Initialize (BackgroundContext bw, string appPath)
		{
			Instance = new V6ConfigReader ();
			Instance.DoInitialize (bw, appPath);
		}

		/// <summary>
		/// Returns null both for an absent key and for an entry whose add element had no value
		/// attribute.
		/// </summary>
		public string GetValue (string key)
		{
			string value;
			dict.TryGetValue (key, out value);
			return value;
		}

		// AppSettings
		readonly IDictionary<string,string> dict = new Dictionary<string,string> ();

		/// <summary>
		/// Null when no location was found; the file read is this path plus ".config".
		/// </summary>
		public string Application { get; private set; }

		private void DoInitialize (BackgroundContext bw, string appPath)
		{
			try
			{
				string txt = "V6-Konfigurationsdatei wird gelesen ...";
				Trace.WriteLine (txt);
				bw.ReportProgress (-1, txt);

				Application = SearchApplication (appPath);
				if (!String.IsNullOrEmpty (Application))
				{
					string file = Application + ".config";
					if (File.Exists (file))
					{
						XmlDocument doc = new XmlDocument ();
						// External DTDs and entities named in the file are not fetched while
						// loading.
						doc.XmlResolver = null;
						doc.Load (file);
						XmlNode appSettings = doc.SelectSingleNode ("/configuration/appSettings");
						if (appSettings != null && appSettings.HasChildNodes)
						{
							XmlNodeList nodes = appSettings.SelectNodes ("add");
							if (nodes != null)
							{
								foreach (XmlNode node in nodes)
								{
									string key = GetAttributeValue (node, "key");
									string value = GetAttributeValue (node, "value");

									// Entries without a key are skipped. A repeated key makes Add
									// throw, which ends the loop through the catch and keeps only
									// the entries read before it.
									if (!String.IsNullOrEmpty (key))
									{
										dict.Add (key, value);
									}
								}
							}
						}
					}
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine (ex);
			}
		}

		/// <summary>
		/// Ermittelt den Pfad zur Applikation.
		/// </summary>
		private string SearchApplication (string appPath)
		{
			// Aus Parameter
			if (!String.IsNullOrEmpty (appPath))
			{
				// An explicit path is final: if there is no client config file there, null is
				// returned and no other source is tried.
				string appPathConfigFile = SearchConfigFile (appPath);
				if (!String.IsNullOrEmpty (appPathConfigFile))
				{
					return MakeAppFile (appPathConfigFile);
				}
				return null;
			}

			// Aus Kommandozeile
			Uri appUri = CommandLine.Instance.GetApplicationUri (false);
			if (appUri != null)
			{
				// The command-line location is returned as is, without checking for a config file
				// beside it.
				return appUri.LocalPath;
			}

			// Aus aktuellem Verzeichnis
			string appCurDir = Environment.CurrentDirectory;
			string curDirConfigFile = SearchConfigFile (appCurDir);
			if (!String.IsNullOrEmpty (curDirConfigFile))
			{
				return MakeAppFile (curDirConfigFile);
			}

			// Aus übergeordnetem Verzeichnis
			string parentDir = Path.GetDirectoryName (appCurDir);
			// At a drive root parentDir is null, so Path.Combine throws inside SearchConfigFile,
			// which turns that into null.
			string parentDirConfigFile = SearchConfigFile (parentDir);
			if (!String.IsNullOrEmpty (parentDirConfigFile))
			{
				return MakeAppFile (parentDirConfigFile);
			}
			return null;
		}

		/// <summary>
		/// Sucht in einem Verzeichnis nach der Konfigurationsdatei des Clients.
		/// </summary>
		private string SearchConfigFile (string dir)
		{
			try
			{
				string file = Path.Combine (dir, "Albenor.V6.Client.Windows.exe.config");
				if (File.Exists (file))
				{
					return file;
				}
			}
			catch (Exception ex)
			{
				Trace.WriteLine (ex);
			}
			return null;
		}

		/// <summary>
		/// Konvertiert den Pfad der Config-Datei in den Pfad der Exe-Datei.
		/// </summary>
		private string MakeAppFile (string configFile)
		{
			// Example: C:\App\Albenor.V6.Client.Windows.exe.config becomes
			// C:\App\Albenor.V6.Client.Windows.exe.
			string dir = Path.GetDirectoryName (configFile);
			string name = Path.GetFileNameWithoutExtension (configFile);
			return Path.Combine (dir, name);
		}

		/// <summary>
		/// Liest einen Attributwert eines XML-Knotens.
		/// </summary>
		private string GetAttributeValue (XmlNode node, string name)
		{
			XmlAttribute att = node.Attributes [name];
			if (att != null)
			{
				return att.Value;
			}
			return null;
		}
	}
}
