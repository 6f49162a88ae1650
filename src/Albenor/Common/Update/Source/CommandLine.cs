/*
 * Parses the process arguments, given as "-key [value]" pairs, into a dictionary held by one
 * static instance, then exposes typed settings read from it. Initialize must run before Instance
 * is used, since it creates the instance and fills the dictionary. ApplicationUri and UpdateModus
 * are worked out on first access and kept in fields, while TcpChannel is looked up on each read. A
 * missing or invalid value raises an ApplicationException.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Albenor.Common.Update;

namespace Albenor.Common.Update.Source
{
	class CommandLine
	{
		private readonly IDictionary<string, string> dict = new Dictionary<string, string>();

		private Uri applicationUri;
		private UpdateModus updateModus;

		public static CommandLine Instance { get; private set; }

		public static void Initialize(string[] args)
		{
			Instance = new CommandLine();
			Instance.Parse(args);
		}

		public string GetValue(string key)
		{
			string result;
			// TryGetValue leaves result null when the key is absent, so a missing key and a flag
			// given without a value both return null.
			dict.TryGetValue(key, out result);
			return result;
		}

		public Uri ApplicationUri
		{
			get
			{
				if (applicationUri == null)
				{
					applicationUri = GetApplicationUri(true);
				}
				return applicationUri;
			}
		}

		/// <summary>
		/// With throwIfMissing false, a missing or empty parameter returns null, but a present and
		/// malformed URI throws either way.
		/// </summary>
		public Uri GetApplicationUri(bool throwIfMissing)
		{
			if (applicationUri == null)
			{
				String applicationParam = GetValue("application");
				if (String.IsNullOrEmpty(applicationParam))
				{
					if (throwIfMissing)
					{
						throw new ApplicationException("Application-Parameter fehlt.");
					}
					return null;
				}
				try
				{
					applicationUri = new Uri(applicationParam);
				}
				catch
				{
					throw new ApplicationException("Ungültiger Application-Parameter.");
				}
			}
			return applicationUri;
		}

		public String ApplicationDir
		{
			get
			{
				return Path.GetDirectoryName(ApplicationUri.LocalPath);
			}
		}

		public UpdateModus UpdateModus
		{
			get
			{
				// Undefined marks the mode as not yet read, so the string is parsed only on the
				// first access.
				if (updateModus == UpdateModus.Undefined)
				{
					String modeParam = GetValue("mode");
					if (String.IsNullOrEmpty(modeParam))
					{
						throw new ApplicationException("Mode-Parameter fehlt.");
					}
					switch (modeParam)
					{
						case "Client":
							updateModus = UpdateModus.Client;
							break;
						case "Server":
						case "Schulserver":
							updateModus = UpdateModus.Server;
							break;
						case "ListLabel":
							updateModus = UpdateModus.ListLabel;
							break;
						case "Elster":
							updateModus = UpdateModus.Elster;
							break;
						case "cwService":
							updateModus = UpdateModus.CwService;
							break;
						case "VsRedistributables":
							updateModus = UpdateModus.VsRedistributables;
							break;
						default:
							throw new ApplicationException("Ungültiger Mode-Parameter.");
					}
				}
				return updateModus;
			}
		}

		public string TcpChannel
		{
			get
			{
				string result = GetValue("tcpChannel");
				if (String.IsNullOrEmpty(result))
				{
					// tcpChannel2 als Alternative
					result = GetValue("tcpChannel2");
					if (String.IsNullOrEmpty(result))
					{
						throw new ApplicationException("TcpChannel-Parameter fehlt.");
					}
				}
				return result;
			}
		}

		public void Parse(String[] args)
		{
			if (args == null)
			{
				args = new string[0];
			}
			dict.Clear();
			for (int i = 0; i < args.Length; i++)
			{
				System.Diagnostics.Trace.WriteLine(String.Format("Parameter {0}: {1}", i + 1, args[i]));
			}
			int j = 0;
			// Each pass takes a key, plus the next argument as its value unless that argument
			// starts with "-", so "-mode Client -silent" yields mode=Client and silent=null.
			while (j < args.Length)
			{
				String key = args[j++];
				if (key.StartsWith("-"))
				{
					key = key.Substring(1);
					if (!String.IsNullOrEmpty(key))
					{
						String value = null;
						if (j < args.Length)
						{
							String nextParam = args[j];
							if (!nextParam.StartsWith("-"))
							{
								value = nextParam;
								j++;
							}
						}
						// "-alternativeUpdateLocation1 TCP-CHANNEL:host:9000" is stored as
						// tcpChannel2="host:9000", because the prefix is 12 characters long, while
						// a bare prefix stores null.
						if ((key == "alternativeUpdateLocation1") || (key == "alternativeUpdateLocation2"))
						{
							if (value != null && value.StartsWith("TCP-CHANNEL:"))
							{
								key = "tcpChannel2";
								if (value.Length <= 12)
								{
									value = null;
								}
								else
								{
									value = value.Substring(12);
								}
							}
						}

						// If both alternative locations carry a TCP-CHANNEL value, both map to
						// tcpChannel2, so the second one reaches the throw below.
						if (!dict.ContainsKey(key))
						{
							dict.Add(key, value);
							continue;
						}
					}
				}
				// Reached for a token without a leading "-", for a lone "-", or for a repeated
				// key.
				throw new ApplicationException("Ungültige Befehlszeilenparameter.");
			}
		}
	}
}
