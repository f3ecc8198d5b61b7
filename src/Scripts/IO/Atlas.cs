/*
 * Fills each field marked with DependencyAttribute, public or private, on an object's class and
 * all its base classes, from one shared table of objects keyed by type; Bind must run for every
 * such field type before Inject.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Atlas
{
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class DependencyAttribute : Attribute
	{
	}

	public static class Container
	{
		private static Dictionary<Type, object> _bindings = new Dictionary<Type, object>();

		public static void Bind<T>(T instance)
		{
			_bindings[typeof(T)] = instance;
		}

		public static void Inject(this object target)
		{
			for (Type type = target.GetType(); type != null; type = type.BaseType)
			{
				foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!field.IsDefined(typeof(DependencyAttribute)))
					{
						continue;
					}
					object instance;
					// The lookup uses the field's exact declared type, so an object bound under a
					// base, derived or interface type doesn't match.
					if (!_bindings.TryGetValue(field.FieldType, out instance))
					{
						throw new InvalidOperationException(string.Format("Nothing bound for {0}.{1}", type.Name, field.Name));
					}
					field.SetValue(target, instance);
				}
			}
		}
	}
}
