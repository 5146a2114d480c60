using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace Communication.Core.Serialization
{
	/// <summary>
	/// Factory class for serialization and deserialization objects that 
	/// have <see cref="LinkBase"/> as field values
	/// </summary>
	public class XmlLinkSerializerFactory
	{
		#region Members

		/// <summary>
		/// Cache of <see cref="XmlSerializer"/>
		/// </summary>
		private readonly Dictionary<string, XmlSerializer> _serializers = new Dictionary<string, XmlSerializer>();

		/// <summary>
		/// Synchronization
		/// </summary>
		private readonly object _syncObj = new object();

		/// <summary>
		/// Kolekcja dołączanych do serializacji typów
		/// </summary>
		private readonly Type[] _defaultIncludedTypes = new[] { 
			typeof (Order), 
			typeof (FieldBase),
			typeof (RawField),
			typeof (LinkBase) 
		};

		#endregion

		#region Constructors

		/// <summary>
		/// Private constructor.
		/// </summary>
		private XmlLinkSerializerFactory()
		{}

		#endregion

		#region Properties

		/// <summary>
		/// Gets a singleton instance.
		/// </summary>
		public static XmlLinkSerializerFactory Instance
		{
			get
			{
				return Nested.instance;
			}
		}

		#endregion

		#region Methods

		/// <summary>
		/// Checks if type is inherited from one of the types
		/// </summary>
		/// <param name="type">Type for check</param>
		/// <param name="includeTypes">The types.</param>
		/// <returns>True if type is inherited from one of the types</returns>
		protected bool IsInheritedFrom(Type type, Type[] includeTypes)
		{
			foreach (Type t in includeTypes)
			{
				if (t.IsAssignableFrom(type))
					return true;
			}

			return false;
		}

		/// <summary>
		/// Populates the types.
		/// </summary>
		/// <param name="assembly">The assembly.</param>
		/// <param name="typeSet">The filled collection of the types</param>
		/// <param name="includeTypes">The types. Only the types that inherited from <paramref name="includeTypes"/> will be included</param>
		protected void PopulateTypes(Assembly assembly, HashSet<Type> typeSet, Type[] includeTypes)
		{
			if (assembly == null)
				throw new ArgumentNullException("assembly");

			if (typeSet == null)
				throw new ArgumentNullException("typeSet");

			if (includeTypes == null)
				throw new ArgumentNullException("IncludeTypes");

			foreach (Type t in assembly.GetTypes())
			{
				if (t.IsClass && !t.IsAbstract && IsInheritedFrom(t, includeTypes))
				{
					typeSet.Add(t);
				}
			}
		}

		/// <summary>
		/// Gets the cache key of the type and the assemblies
		/// </summary>
		/// <param name="type">Type that will be serializied</param>
		/// <param name="assemblies">Other additional assemblies</param>
		/// <returns>Key combined from the full names</returns>
		protected string GetKey(Type type, Assembly[] assemblies)
		{
			// The key joins the full names, so different types or assembly sets never share it.
			string key = type.AssemblyQualifiedName;
			foreach (Assembly a in assemblies)
				key += "|" + a.FullName;

			return key;
		}

		/// <summary>
		/// Gets the xml serializer from cache or create new one based on the parameters.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="assembly">The additional assembly.</param>
		/// <returns>XmlSerializer</returns>
		public XmlSerializer GetSerializer(Type type, Assembly assembly)
		{
			return GetSerializer(type, _defaultIncludedTypes, assembly);
		}

		/// <summary>
		/// Gets the xml serializer from cache or create new one based on the parameters.
		/// </summary>
		/// <param name="type">The type.</param>
		/// <param name="includeTypes">The types. Only the types that inherited from <paramref name="includeTypes"/> will be included</param>
		/// <param name="assemblies">The assemblies.</param>
		/// <returns>XmlSerializer</returns>
		private XmlSerializer GetSerializer(Type type, Type[] includeTypes, params Assembly[] assemblies)
		{
			if (type == null)
				throw new ArgumentNullException("type");

			if (includeTypes == null)
				throw new ArgumentNullException("includeTypes");

			if (assemblies == null)
				throw new ArgumentNullException("assemblies");

			string key = GetKey(type, assemblies);
			lock(_syncObj)
			{
				// The lock is released during construction, so two threads that miss at once may
				// both build a serializer; the one stored last is kept.
				if (_serializers.ContainsKey(key))
					return _serializers[key];
			}

			HashSet<Type> typeSet = new HashSet<Type>();
			Assembly coreAssembly = typeof(XmlLinkSerializerFactory).Assembly;
			// Concrete subclasses of the included types are collected from this library, from the
			// assembly of the target type, and from every extra assembly, so that polymorphic
			// values can be serialized.
			PopulateTypes(coreAssembly, typeSet, includeTypes);
			if (type.Assembly != coreAssembly)
				PopulateTypes(type.Assembly, typeSet, includeTypes);

			foreach (Assembly a in assemblies)
				PopulateTypes(a, typeSet, includeTypes);

			// XmlSerializer construction is expensive, which is why the result is cached under its
			// key.
			XmlSerializer serializer = new XmlSerializer(type, typeSet.ToArray());
			lock (_syncObj)
			{
				_serializers[key] = serializer;
			}

			return serializer;
		}
		#endregion

		/// <summary>
		/// Singleton implementation
		/// </summary>
		class Nested
		{
			/// <summary>
			/// An explicit static constructor keeps the instance from being created before Nested
			/// is first accessed.
			/// </summary>
			static Nested()
			{
			}

			internal static readonly XmlLinkSerializerFactory instance = new XmlLinkSerializerFactory();
		}
	}
}
