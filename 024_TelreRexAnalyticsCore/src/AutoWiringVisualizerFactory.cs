/*
 * Finds a visualizer by reflection and creates it: every class assignable to IVisualizer is
 * registered under the single key "visualizer", and CreateVisualizer looks it up through the base
 * class and calls its public parameterless constructor. Without a NecessaryAssembliesNames
 * override, the base class's assembly list is searched.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TelreRex.Analytics.Core
{
	public class AutoWiringVisualizerFactory : AutoWiringFactory, IVisualizerFactory
	{
		private const string VisualizerKey = "visualizer";

		public AutoWiringVisualizerFactory(Func<Type, object> resolve) : base(resolve)
		{
		}

		public IVisualizer CreateVisualizer()
		{
			if (!TryGetType(VisualizerKey, out var type))
				throw new Exception("Can't find visualizer!");

			return (IVisualizer)Activator.CreateInstance(type);
		}

		protected override IEnumerable<KeyValuePair<string, Type>> GetTypesFromAssembly(Assembly assembly)
		{
			return assembly.GetTypes()
				.Where(type => type.IsClass)
				.Where(type => typeof(IVisualizer).IsAssignableFrom(type))
				.Select(type => new KeyValuePair<string, Type>(VisualizerKey, type));
		}
	}
}
