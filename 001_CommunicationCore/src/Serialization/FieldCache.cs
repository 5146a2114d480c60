using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Communication.Core.Serialization
{
	/// <summary>
	/// Klasa liczna definicje pól.
	/// Umożliwia serializację do i deserializację z pliku XML.
	/// </summary>
	[Serializable]
	public class FieldCache
	{
		/// <summary>
		/// Cache definicji pól.
		/// </summary>
		[ThreadStatic]
		private static Dictionary<string, FieldBase> _cache;

		/// <summary>
		/// Pobiera lub ustawia tablicę definicji pól.
		/// </summary>
		[XmlArray(ElementName = "Content")]
		[XmlArrayItem(ElementName = "FieldDef")]
		public XmlFieldDefinition[] Content
		{
			get
			{
				// Each read builds fresh XmlFieldDefinition objects from the cache of the calling
				// thread, so the result reflects only fields registered on that thread.
				return GetCacheContent();
			}
			set
			{
				// Setting the array merges entries into the cache rather than replacing it;
				// aliases already present keep their other entries, and a repeated alias
				// overwrites the earlier one.
				AddCacheContent(value);
			}
		}

		/// <summary>
		/// Pobiera statyczną instancję cache'a
		/// </summary>
		private static Dictionary<string, FieldBase> Cache
		{
			get
			{
				// The field is ThreadStatic, so each thread lazily gets its own empty dictionary;
				// a field cached on one thread cannot be seen from another.
				if (_cache == null)
					_cache = new Dictionary<string, FieldBase>(StringComparer.InvariantCultureIgnoreCase);

				return _cache;
			}
		}

		/// <summary>
		/// Dodaje obiekt reprezentujący pole do cache'a.
		/// </summary>
		/// <param name="item">Obiekt pola</param>
		public static void AddCacheContent(XmlFieldDefinition item)
		{
			// An item whose alias is empty throws here, so a whole array deserialized from XML
			// fails at the first definition that has no alias.
			AddCacheContent(item.alias, item.field);
		}

		/// <summary>
		/// Dodaje alias i referencję do obiektu pola.
		/// </summary>
		/// <param name="id">Alias pola</param>
		/// <param name="field">Obiekt pola</param>
		public static void AddCacheContent(string id, FieldBase field)
		{
			if (string.IsNullOrEmpty(id))
				throw new ArgumentNullException("Field alias not specified");

			if (field == null)
				throw new ArgumentNullException("FieldId");

			// Update if field is already cached
			Cache[id] = field;
		}

		/// <summary>
		/// Dodaje tablicę definicji pól.
		/// </summary>
		/// <param name="items">Tablica definicji pól</param>
		public static void AddCacheContent(XmlFieldDefinition[] items)
		{
			if (items != null)
				foreach (XmlFieldDefinition item in items)
					AddCacheContent(item);
		}

		/// <summary>
		/// Pobiera tablicę definicji pól.
		/// </summary>
		/// <returns>Tablica</returns>
		private static XmlFieldDefinition[] GetCacheContent()
		{
			XmlFieldDefinition[] items = new XmlFieldDefinition[Cache.Count];
			int sz = 0;
			foreach (KeyValuePair<string, FieldBase> it in Cache)
			{
				items[sz] = new XmlFieldDefinition();
				items[sz].alias = it.Key;
				items[sz].field = it.Value;
				items[sz].multiplicity = it.Value.Multiplicity;

				sz++;
			}

			return items;
		}

		/// <summary>
		/// Pobiera z cache'a referencję do datalementu.
		/// </summary>
		/// <remarks>
		/// Wywołuje GetField(id, 1)
		/// </remarks>
		/// <param name="id">Alias</param>
		/// <returns>Referencja do obiektu</returns>
		public static FieldBase GetField(string id)
		{
			return GetField(id, 1);
		}

		/// <summary>
		/// Pobiera z cache'a referencję do datalementu.
		/// </summary>
		/// <param name="id">Alias</param>
		/// <param name="multiplicity">Krotność</param>
		/// <returns>Klon obiektu jeśli wymagana krotność jest inna niż definicja w cache'u lub referencja dla multiplicity=1</returns>
		public static FieldBase GetField(string id, int multiplicity)
		{
			FieldBase f;
			if (!string.IsNullOrEmpty(id) && Cache.TryGetValue(id, out f))
			{
				// A clone is made only when the multiplicity differs, so that changing it never
				// alters the shared cached definition. When it matches, the cached instance itself
				// is returned, and callers must not modify it.
				if (multiplicity != f.Multiplicity)
				{
					// Clone is MemberwiseClone, so Prefix and Suffix arrays stay shared with the
					// cached field.
					f = (FieldBase)f.Clone();
					f.Multiplicity = multiplicity;
				}

				return f;
			}

			// A null, empty or unknown alias always throws; this method never returns null.
			throw new ArgumentException("Invalid field alias: " + (id ?? "(null)"));
		}

		/// <summary>
		/// Pobiera reference do datalementu.
		/// </summary>
		/// <param name="fieldDef">Definicja pola</param>
		/// <returns>Referencja do obiektu</returns>
		public static FieldBase GetField(XmlFieldDefinition fieldDef)
		{
			// A definition without an alias is used inline as it stands: it is neither cached nor
			// adjusted for multiplicity.
			if (string.IsNullOrEmpty(fieldDef.alias))
			{
				if (fieldDef.field != null)
					return fieldDef.field;

				throw new ArgumentException("Niepoprawna definicja pola w pliku xml");
			}

			// A definition with both an alias and a field registers or overwrites the cache entry
			// first, so the lookup below returns that field or a clone of it.
			if (fieldDef.field != null)
				AddCacheContent(fieldDef);

			return FieldCache.GetField(fieldDef.alias, fieldDef.multiplicity);
		}

		/// <summary>
		/// Pobiera wiele datalementów na podstawie xmldef.
		/// </summary>
		/// <param name="fieldDef">Tablica obiektów definicji określająca jakie datalementy mają być pobrane.</param>
		/// <returns>Lista</returns>
		public static List<FieldBase> GetFields(XmlFieldDefinition[] fieldDef)
		{
			if (fieldDef == null)
				throw new ArgumentNullException("fieldDef");

			List<FieldBase> l = new List<FieldBase>(fieldDef.Length);
			// Definitions are resolved in their given order, so the result matches the input one
			// to one.
			foreach (XmlFieldDefinition def in fieldDef)
				l.Add(FieldCache.GetField(def));

			return l;
		}

		/// <summary>
		/// Pobiera tablicę referencji do datalementów dostepnych w tablicy definicji.
		/// </summary>
		/// <param name="fieldDef">Tablica obiektów definicji określająca jakie datalementy mają być pobrane.</param>
		/// <returns>Tablica obiektów FieldBase</returns>
		public static FieldBase[] GetFieldsArray(XmlFieldDefinition[] fieldDef)
		{
			if (fieldDef == null)
				throw new ArgumentNullException("fieldDef");

			FieldBase[] fields = new FieldBase[fieldDef.Length];
			for (int i = 0; i < fieldDef.Length; i++)
				fields[i] = GetField(fieldDef[i]);

			return fields;
		}

		/// <summary>
		/// Konwertuje obiekt FieldBase na obiekt XmlFieldDefinition.
		/// </summary>
		/// <param name="field">Datalement</param>
		/// <returns>Definicja datalementu</returns>
		public static XmlFieldDefinition GetDefinition(FieldBase field)
		{
			if (field == null)
				throw new ArgumentNullException("field");

			// The alias is left empty, so this definition is treated as an inline field when it is
			// read back.
			return new XmlFieldDefinition { field = field, multiplicity = field.Multiplicity };
		}

		/// <summary>
		/// Konwertuje tablicę obiektów FieldBase na tablicę obiektów XmlFieldDefinition.
		/// </summary>
		/// <param name="fields">Datalementy</param>
		/// <returns>Tablica definicji datalementu</returns>
		public static XmlFieldDefinition[] GetDefinitions(List<FieldBase> fields)
		{
			if (fields == null)
				throw new ArgumentNullException("field");

			XmlFieldDefinition[] def = new XmlFieldDefinition[fields.Count];
			int sz = 0;
			foreach (FieldBase f in fields)
			{
				def[sz] = new XmlFieldDefinition { field = f, multiplicity = f.Multiplicity };
				sz++;
			}

			return def;
		}

		/// <summary>
		/// Konwertuje tablicę obiektów FieldBase na tablicę obiektów XmlFieldDefinition.
		/// </summary>
		/// <param name="fields">Datalementy</param>
		/// <returns>Tablica definicji datalementu</returns>
		public static XmlFieldDefinition[] GetDefinitions(FieldBase[] fields)
		{
			if (fields == null)
				throw new ArgumentNullException("field");

			XmlFieldDefinition[] def = new XmlFieldDefinition[fields.Length];
			int sz = 0;
			foreach (FieldBase f in fields)
			{
				def[sz] = new XmlFieldDefinition { field = f, multiplicity = f.Multiplicity };
				sz++;
			}

			return def;
		}
	}
}
