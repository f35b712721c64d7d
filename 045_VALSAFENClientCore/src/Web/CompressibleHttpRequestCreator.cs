/*
 * Builds HttpWebRequest objects through their non-public constructor via reflection and enables
 * automatic GZip and Deflate decompression of responses.
 */
using System;
using System.Net;
using System.Reflection;

namespace VALSAFEN.Client.Core.Web
{
	public class CompressibleHttpRequestCreator : IWebRequestCreate
	{
		WebRequest IWebRequestCreate.Create(Uri uri)
		{
			var res = Activator.CreateInstance(typeof(HttpWebRequest), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.CreateInstance, null, new object[] { uri, null }, null) as HttpWebRequest;
			if (res == null)
				return null;
			res.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			return res;
		}
	}
}
