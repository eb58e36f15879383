/*
 * Finds an image converter by reflection and creates it: GetTypesFromAssembly registers every
 * class assignable to IImageConverter under the single key "converter", searching the two
 * assemblies in NecessaryAssembliesNames, and CreateImageConverter looks that key up through the
 * base class and calls the type's public parameterless constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelreRex.Analytics.Core
{
	public class AutoWiringImageConverterFactory : AutoWiringFactory, IImageConverterFactory
	{
		private const string ConverterKey = "converter";

		protected override string[] NecessaryAssembliesNames { get; } = { "TelreRex.Analytics.Sources", "TelreRex.Codec" };

		public AutoWiringImageConverterFactory(Func<Type, object> resolve) : base(resolve)
		{
		}

		public IImageConverter CreateImageConverter()
		{
			if (!TryGetType(ConverterKey, out var type))
				throw new Exception("Can't find image converter!");

			return (IImageConverter)Activator.CreateInstance(type);
		}

		protected override IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly)
		{
			return assembly.GetTypes()
				.Where(type => type.IsClass)
				.Where(type => typeof(IImageConverter).IsAssignableFrom(type))
				.Select(type => new KeyValuePair<string, Type>(ConverterKey, type));
		}
	}
}
