/*
 * Adds typed settings to the engine base class: the settings come either from an XML commands file
 * or from an object. ApplySettings stores them and sets the log name, and derived engines override
 * it and call the base first. DumpSettings reads the stored settings back.
 */
using System.IO;
using System.ServiceModel;
using System.Xml.Serialization;

using Ixvetor.SlimPlatform.Wrapper.Shared.Commands;
using Ixvetor.SlimPlatform.Wrapper.Shared.Engines;
using Ixvetor.SlimPlatform.Wrapper.Shared.Events;
using Ixvetor.SlimPlatform.Wrapper.Shared.Exceptions;

namespace Ixvetor.SlimPlatform.Wrapper.Engines
{
	public abstract class CommonEngine<TSettings> : CommonEngine, ICommonEngine<TSettings> where TSettings : JalleroCommandCommon
	{
        protected TSettings Settings { get; set; }

        protected CommonEngine()
		{
		}

		protected CommonEngine(string commandsFilePath)
		{
			ApplySettingsFile(commandsFilePath);
		}

		private void ApplySettingsFile(string commandsFilePath)
		{
			var settings = ParseSettings(commandsFilePath);

			ApplySettings(settings);
		}

		/// <summary>
		/// Overrides must call this first, because it stores Settings for later use.
		/// </summary>
		public virtual void ApplySettings(TSettings settings)
		{
			Settings = settings;
			SetLogName(settings.LogFileName);
		}

		/// <summary>
		/// FileMode.Open throws if the file is missing. The root element must deserialize as
		/// TSettings, and the stream is closed once deserialization ends.
		/// </summary>
		protected TSettings ParseSettings(string commandsFilePath)
		{
			using (var reader = new FileStream(commandsFilePath, FileMode.Open))
			{
				var serializer = new XmlSerializer(typeof (TSettings));
				return (TSettings)serializer.Deserialize(reader);
			}
	    }
	    /// <summary>
	    /// Reads the stored Settings, so ApplySettings must have run first.
	    /// </summary>
	    public override string DumpSettings()
	    {
	        return Settings.DumpProperties();
	    }
	}
}
