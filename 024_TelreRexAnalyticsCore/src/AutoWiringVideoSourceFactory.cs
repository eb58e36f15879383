using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TelreRex.Analytics.Core.Configuration;

namespace TelreRex.Analytics.Core
{
	public class AutoWiringVideoSourceFactory : AutoWiringFactory, IVideoSourceFactory
	{
		public AutoWiringVideoSourceFactory(Func<Type, object> resolve) : base(resolve)
		{
		}

		protected override IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly)
		{
			// Only IVideoSource types that carry UriVideoSourceAttribute are registered, keyed by
			// that attribute's URI scheme.
			return assembly.GetTypes()
				.Where(type => typeof(IVideoSource).IsAssignableFrom(type))
				.Select(type => new { type, attribute = type.GetCustomAttribute<UriVideoSourceAttribute>() })
				.Where(a => a.attribute != null)
				.Select(a => new KeyValuePair<string, Type>(a.attribute.SupportedUriScheme, a.type));
		}

		public IVideoSource CreateVideoSource(Uri uri)
		{
			var scheme = uri.Scheme;
			if (!TryGetType(scheme, out var type))
				throw new Exception("Unknown URI scheme: " + scheme + "!");

			// The found type's one public constructor takes the channel's source section (the
			// sources of TelreRex.Analytics.Sources) or a single Uri.
			var takesSection = type.GetConstructors().Single().GetParameters()[0].ParameterType == typeof(SourceSection);
			return (IVideoSource)Activator.CreateInstance(type,
				takesSection ? new SourceSection { Uri = uri.OriginalString } : uri);
		}

		/// <summary>
		/// A source whose constructor takes the source section gets it whole; the others get its URI.
		/// </summary>
		public IVideoSource CreateVideoSource(Configuration.SourceSection source)
		{
			var uri = new Uri(source.Uri);
			if (TryGetType(uri.Scheme, out var type) && type.GetConstructor(new[] { typeof(Configuration.SourceSection) }) != null)
				return (IVideoSource)Activator.CreateInstance(type, source);
			return CreateVideoSource(uri);
		}
	}
}
