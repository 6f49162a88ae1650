/*
 * Resolves, once per run, where an update package is downloaded from and which directory it is
 * installed into, and publishes the result through the static Instance. Initialize picks a reader
 * by the command-line update mode: the command line in server mode, the admin service for the
 * component modes, and in client mode the admin service, then the application service, then the
 * command line. Each reader builds a fresh object holding the install directory and a
 * UriCheckerParam with the candidate URIs. Readers report failure by throwing ApplicationException
 * when no usable server, version or directory is found.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;

namespace Albenor.Common.Update.Source
{
	/// <summary>
	/// V6-Update-Information-Singleton.
	/// </summary>
	internal class V6UpdateInfo
	{
		/// <summary>
		/// Replaced on every Initialize call; stays null until a reader succeeds.
		/// </summary>
		public static V6UpdateInfo Instance { get; private set; }

		public string InstallDir { get; private set; }
		public UriCheckerParam UriCheckerParam { get; private set; }

		/// <summary>
		/// Must run before Instance is read. The bw argument is used only to show a progress
		/// message.
		/// </summary>
		public static void Initialize(BackgroundContext bw)
		{
			const string logText = "Die Update-Informationen werden ermittelt ...";
			Trace.WriteLine(logText);
			bw.ReportProgress(-1, logText);

			var updateModus = CommandLine.Instance.UpdateModus;
			switch (updateModus)
			{
				case UpdateModus.Server:
					Instance = CommandLineReader.GetV6UpdateInfo(updateModus);
					break;
				case UpdateModus.Client:
					// Client mode falls back in order. An exception or a null result from a
					// service reader is logged and the next source is tried, so only the
					// command-line reader's exception reaches the caller.
					try
					{
						Instance = AdminServiceReader.GetV6UpdateInfo(updateModus);
						if (Instance != null)
						{
							return;
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex);
					}

					try
					{
						Instance = ApplicationServiceReader.GetV6UpdateInfo(updateModus);
						if (Instance != null)
						{
							return;
						}
					}
					catch (Exception ex)
					{
						Trace.WriteLine(ex);
					}

					Instance = CommandLineReader.GetV6UpdateInfo(updateModus);
					break;
				// Covers ListLabel, Elster, CwService and VsRedistributables, which only the admin
				// service can resolve, so errors here propagate unhandled.
				default:
					Instance = AdminServiceReader.GetV6UpdateInfo(updateModus);
					break;
			}
		}

		public static IList<Uri> CreateUpdateUriList(string fileName, IList<string> updateServerList)
		{
			var uriList = new List<Uri>();
			if (updateServerList.Count == 0)
			{
				throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
			}

			foreach (var item in ExpandList(updateServerList))
			{
				try
				{
					// A malformed server string throws here and is only logged, so one bad entry
					// does not drop the others.
					var uri = new Uri(new Uri(item), fileName);
					uriList.Add(uri);
				}
				catch (Exception ex)
				{
					// Ungültiger Updateserver.
					Trace.WriteLine(ex);
				}
			}

			// Thrown when every entry failed to parse, which is distinct from an empty input list.
			if (uriList.Count == 0)
			{
				throw new ApplicationException("Der Updateserver ist ungültig.");
			}

			return uriList;
		}

		/// <summary>
		/// Returns a new list in input order, skipping null entries.
		/// </summary>
		private static IList<string> ExpandList(IList<string> updateServerList)
		{
			var expandedList = new List<string>();
			if (updateServerList != null)
			{
				foreach (var item in updateServerList)
				{
					if (item != null)
					{
						if (item.IndexOf(@"/v4.0/", StringComparison.CurrentCultureIgnoreCase) >= 0)
						{
							// Compatibility reasons
							var clonedItem = System.Text.RegularExpressions.Regex.Replace(item, @"/v4\.0", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
							expandedList.Add(clonedItem);
						}
						else
						{
							expandedList.Add(item);
						}
					}
				}
			}
			return expandedList;
		}

		/// <summary>
		/// Client-only source that takes ready-made URIs from the service instead of building them
		/// from a file name.
		/// </summary>
		private class ApplicationServiceReader
		{
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden über den ApplicationService geladen ...");

				var v6UpdateInfo = new V6UpdateInfo();
				v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				// The only reader that sets this flag explicitly.
				v6UpdateInfo.UriCheckerParam.CheckFor7Zip = false;

				var uriList = ServiceGateway.GetClientUpdateUriList();
				if (uriList == null || uriList.Count == 0)
				{
					throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
				}
				v6UpdateInfo.UriCheckerParam.UpdateUriList = uriList;

				return v6UpdateInfo;
			}
		}

		private class CommandLineReader
		{
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden aus der Befehlszeile ermittelt ...");

				var uriList = new List<Uri>();
				// The keys are added in this order, so the main location comes first and the
				// fallback last. Missing, empty or unparsable values are skipped.
				AddUpdateUri(uriList, "updateLocation");
				AddUpdateUri(uriList, "alternativeUpdateLocation1");
				AddUpdateUri(uriList, "alternativeUpdateLocation2");
				AddUpdateUri(uriList, "fallbackUpdateLocation");

				if (uriList.Count == 0)
				{
					throw new ApplicationException("Der Updateserver konnte nicht ermittelt werden.");
				}

				var v6UpdateInfo = new V6UpdateInfo();
				v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				v6UpdateInfo.UriCheckerParam.UpdateUriList = uriList;

				return v6UpdateInfo;
			}

			/// <summary>
			/// Reads one command-line value and appends it as an absolute URI if it parses.
			/// </summary>
			private static void AddUpdateUri(IList<Uri> uriList, string key)
			{
				var valueString = CommandLine.Instance.GetValue(key);
				if (!string.IsNullOrEmpty(valueString))
				{
					try
					{
						var uri = new Uri(valueString);
						uriList.Add(uri);
					}
					catch (Exception ex)
					{
						// Ungültiger Updateserver.
						Trace.WriteLine(ex);
					}
				}
			}
		}

		/// <summary>
		/// Builds the info for every mode from the local V6 configuration plus key/value rows the
		/// service returns for this computer and user.
		/// </summary>
		private class AdminServiceReader
		{
			public static V6UpdateInfo GetV6UpdateInfo(UpdateModus updateModus)
			{
				Trace.WriteLine("Die Update-Informationen werden über den AdminService geladen ...");

				var v6UpdateInfo = new V6UpdateInfo();
				var proxyInfo = new ProxyInfo();
				var updateServerList = new List<string>();

				// The locally configured server is added first, so it precedes any server the
				// service reports.
				var v6UpdateServer = V6ConfigReader.Instance.GetValue("UpdateServer");
				if (!string.IsNullOrEmpty(v6UpdateServer))
				{
					updateServerList.Add(v6UpdateServer);
				}

				string v6ClientVersion = null;
				string llClientVersion = null;
				string llInstallDir = null;
				string elsterClientVersion = null;
				string elsterInstallDir = null;
				var computerName = EnvironmentInfo.ComputerName;
				var loginName = Environment.UserName;
				// Only the first table is read. Later rows with the same key overwrite earlier
				// values, except UpdateServer, which accumulates.
				using (var dataSet = ServiceGateway.GetClientUpdateInfo(computerName, loginName))
				{
					foreach (DataRow dataRow in dataSet.Tables[0].Rows)
					{
						// Unknown keys fall through the switch and are ignored.
						var keyString = dataRow["Key"].ToString();
						var valueString = dataRow["Value"].ToString();

						switch (keyString)
						{
							case "Version":
								v6ClientVersion = valueString;
								break;
							case "ListLabelVersion":
								llClientVersion = valueString;
								break;
							case "ListLabelDir":
								llInstallDir = PathHelper.GetFullPath(valueString);
								break;
							case "ElsterVersion":
								elsterClientVersion = valueString;
								break;
							case "ElsterDir":
								elsterInstallDir = PathHelper.GetFullPath(valueString);
								break;
							case "UpdateServer":
								// Exact-match duplicate check, so a server equal to the configured
								// one or an earlier row is listed once.
								if (!updateServerList.Contains(valueString))
								{
									updateServerList.Add(valueString);
								}
								break;
							case "ProxyServer":
								proxyInfo.Server = valueString;
								break;
							case "ProxyPort":
								proxyInfo.Port = valueString;
								break;
							case "ProxyUser":
								proxyInfo.User = valueString;
								break;
							case "ProxyPassword":
								proxyInfo.Password = valueString;
								break;
							case "ProxyDomain":
								proxyInfo.Domain = valueString;
								break;
						}
					}
				}

				// The mode decides the package name and the target directory. Each component mode
				// clears its directory before making it the install target.
				string remoteFileName = null;
				v6UpdateInfo.UriCheckerParam = new UriCheckerParam();
				switch (updateModus)
				{
					case UpdateModus.Client:
						if (string.IsNullOrEmpty(v6ClientVersion))
						{
							throw new ApplicationException("Die V6-Version konnte nicht ermittelt werden.");
						}

						remoteFileName = "V6-Client-" + v6ClientVersion + ".zip";
						v6UpdateInfo.InstallDir = CommandLine.Instance.ApplicationDir;
						break;
					case UpdateModus.ListLabel:
						if (string.IsNullOrEmpty(llClientVersion))
						{
							throw new ApplicationException("Die LL-Version konnte nicht ermittelt werden.");
						}

						remoteFileName = "LL-" + llClientVersion + ".zip";
						if (string.IsNullOrEmpty(llInstallDir))
						{
							throw new ApplicationException("LL-Verzeichnis nicht definiert.");
						}

						BackupManager.ClearDirectory(llInstallDir);
						v6UpdateInfo.InstallDir = llInstallDir;
						break;
					case UpdateModus.Elster:
						if (string.IsNullOrEmpty(elsterClientVersion))
						{
							throw new ApplicationException("Die Elster-Version konnte nicht ermittelt werden.");
						}

						remoteFileName = "ERiC-" + elsterClientVersion + ".zip";
						if (string.IsNullOrEmpty(elsterInstallDir))
						{
							throw new ApplicationException("Elster-Verzeichnis nicht definiert.");
						}

						BackupManager.ClearDirectory(elsterInstallDir);
						v6UpdateInfo.InstallDir = elsterInstallDir;
						// Elster, cwService and the redistributables set NoCache. Client and
						// ListLabel leave the default.
						v6UpdateInfo.UriCheckerParam.NoCache = true;
						break;
					case UpdateModus.CwService:
						remoteFileName = "cwServiceSetup.zip";

						var cwServiceDir = PathHelper.GetFullPath("cwServiceDir");
						if (string.IsNullOrEmpty(cwServiceDir))
						{
							throw new ApplicationException("cwService-Verzeichnis nicht definiert.");
						}

						BackupManager.ClearDirectory(cwServiceDir);
						v6UpdateInfo.InstallDir = cwServiceDir;
						v6UpdateInfo.UriCheckerParam.NoCache = true;
						break;
					case UpdateModus.VsRedistributables:
						remoteFileName = "vc_redist_2017.x86.exe";

						// The redistributables go into a VSRedist subfolder of the Elster
						// directory, so they need the ElsterDir row as well.
						var elsterVsRedistDir = string.IsNullOrEmpty(elsterInstallDir) ? null : System.IO.Path.Combine(elsterInstallDir, "VSRedist");
						if (string.IsNullOrEmpty(elsterVsRedistDir))
						{
							throw new ApplicationException("Elster-VSRedist-Verzeichnis nicht definiert.");
						}

						BackupManager.ClearDirectory(elsterVsRedistDir);
						v6UpdateInfo.InstallDir = elsterVsRedistDir;
						v6UpdateInfo.UriCheckerParam.NoCache = true;
						break;
				}

				// Throws if no server is known or none yields a valid URI.
				v6UpdateInfo.UriCheckerParam.UpdateUriList = V6UpdateInfo.CreateUpdateUriList(remoteFileName, updateServerList);

				v6UpdateInfo.UriCheckerParam.ProxyInfo = ProxyInfo.Normalize(proxyInfo);

				return v6UpdateInfo;
			}
		}
	}
}
