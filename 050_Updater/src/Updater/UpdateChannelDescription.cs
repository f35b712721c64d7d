/*
 * Wraps a settable list of version descriptions as one XML-serializable root object.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

using VALSAFEN.SharedEverywhere;

namespace Updater
{
	public class UpdateChannelDescription
	{
		public List<VersionDescription> Descriptions { get; set; }
	}
}
