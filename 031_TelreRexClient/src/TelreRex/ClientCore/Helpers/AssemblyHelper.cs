using System;
using System.Collections.Generic;
using System.Linq;

namespace TelreRex.ClientCore.Helpers
{
	public static class AssemblyHelper
	{
		public static IReadOnlyList<T> GetInstancesByGenericTypes<T>(IReadOnlyList<Type> genericsTypes)
		{
			List<T> result = new List<T>();

			try
			{
				var types = AppDomain.CurrentDomain
				                      .GetAssemblies()
				                      .SelectMany(s => s.GetTypes())
				                      .Where(t => !t.IsAbstract)
				                      .Where(t => typeof(T).IsAssignableFrom(t)) // если T является Interface
				                      .Where(t =>
				                      {
					                      var baseType = t.BaseType;
					                      if (baseType == default)
					                      {
						                      return false;
					                      }

					                      return baseType.GenericTypeArguments.Intersect(genericsTypes).Any();
				                      })
				                      .ToList();

				result.AddRange(types.Select(e => (T)Activator.CreateInstance(e)!));
			}
			catch (Exception)
			{

			}

			return result;
		}
	}
}
