/*
 * Reads an embedded assembly resource as text, matching a path-style name against the manifest
 * names; null arguments throw, but any other failure yields an empty string.
 */
using System;
using System.IO;
using System.Reflection;

namespace TelreRex.Analytics.SDK
{
	/// <summary>
	/// Загрузчик статических ресурсов
	/// </summary>
	public class EmbeddedResource
	{
		/// <summary>
		/// Содержимое ресурса
		/// </summary>
		public string Content { get; }

		/// <summary>
		/// Загрузить
		/// </summary>
		/// <param name="assembly">Сборка, содержащая ресурсы</param>
		/// <param name="resourceName">Полное имя ресурса</param>
		public EmbeddedResource(Assembly assembly, string resourceName)
		{
			if (assembly == null)
				throw new ArgumentNullException(nameof(assembly));
			if (resourceName == null)
				throw new ArgumentNullException(nameof(resourceName));

			this.Content = GetEmbeddedResource(resourceName, assembly);
		}

		private static string GetEmbeddedResource(string resourceName, Assembly assembly)
		{
			try
			{
				var allResourcesName = assembly.GetManifestResourceNames();
				// Array.Find takes the first manifest name that contains the normalized name as a
				// substring, so a short name can match a different resource; for example "img/a
				// b.txt" becomes "img.a_b.txt".
				resourceName = Array.Find(allResourcesName, s => s.Contains(GetGoodResourceName(resourceName)));
				if (resourceName == null)
					return string.Empty;

				using (var stream = assembly.GetManifestResourceStream(resourceName))
				{
					if (stream == null)
						return string.Empty;

					using (var reader = new StreamReader(stream))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch (Exception)
			{
				// A missing match, a null stream and a read error all return the same empty
				// string, so callers cannot tell them apart.
				return string.Empty;
			}
		}

		private static string GetGoodResourceName(string resourceName)
		{
			return resourceName.Replace(" ", "_").Replace("\\", ".").Replace("/", ".");
		}
	}
}
