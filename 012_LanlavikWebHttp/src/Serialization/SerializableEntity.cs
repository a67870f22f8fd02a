/*
 * Keeps, for each DTO instance, an upper-cased list of property names that serialization
 * predicates check before writing a property. By default the list holds every public property.
 * DefineSerialisationFilter replaces it by parsing a comma-separated field list. A name followed
 * by braces, such as Address{Street,City}, keeps Address and applies the inner list recursively to
 * the Address value, or to each of its items when it is enumerable. Parsing walks an index through
 * the string, checks brace counts, matches nested braces by a balance count and rejects text
 * between a closing brace and the next comma.
 */
using Lanlavik.Configuration;
using Lanlavik.Reflection;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Lanlavik.Web.Http.Serialization
{
    /// <summary>
    /// This class is the base class for all serializable dto.
    /// </summary>
    public abstract class SerializableEntity
    {
        #region FIELDS

        /// <summary>
        /// Null until first read or until DefineSerialisationFilter runs; names are stored
        /// upper-cased so lookups with an upper-cased JSON name ignore case.
        /// </summary>
        private List<string> _serializableProps = null;

        #endregion

        #region PROPERTIES

        /// <summary>
        /// Gets the names of the properties to serialize.
        /// </summary>
        public IReadOnlyList<string> SerializableProperties
        {
            // Lazily fills the list with every public property name of the runtime type, so an
            // entity with no filter defined serializes all its properties.
            get
            {
                if (_serializableProps == null)
                {
                    _serializableProps = ReadAllProperties().ConvertAll(d => d.ToUpperInvariant());
                }

                return _serializableProps;
            }
        }

        #endregion

        #region METHODS

        /// <summary>
        /// Defines the serialization filter.
        /// </summary>
        /// <param name="fields">The fields to serialize in JSON format.</param>
        /// <exception cref="InvalidOperationException">If the format of the string is not correct.</exception>
        public void DefineSerialisationFilter(string fields)
        {
            // An ArgumentException during parsing, which includes out-of-range Substring calls,
            // silently falls back to all properties. An InvalidOperationException from the format
            // checks also resets to all properties but is rethrown. Sub-entities already handled
            // before the failure keep their new filters.
            try
            {
                _serializableProps = ReadIntoProperties(fields).ConvertAll(d => d.ToUpperInvariant());
            }
            catch (ArgumentException)
            {
                _serializableProps = ReadAllProperties().ConvertAll(d => d.ToUpperInvariant());
            }
            catch (InvalidOperationException)
            {
                _serializableProps = ReadAllProperties().ConvertAll(d => d.ToUpperInvariant());
                throw;
            }
        }

        /// <summary>
        /// Reads the runtime type, so properties declared by subclasses are included; names keep
        /// their declared case and the callers upper-case them.
        /// </summary>
        private List<string> ReadAllProperties()
        {
            var props = GetType().GetProperties();
            return new List<string>(props.Select(x => x.Name).ToList());
        }

        /// <summary>
        /// Brace counts are checked before normalization, on the raw string. A list with no brace
        /// is simply split on commas, while any brace sends it to the index-walking parser.
        /// </summary>
        private List<string> ReadIntoProperties(string fields)
        {
            Validate(fields);

            fields = Normalize(fields);

            if (ContainsSomeSubEntitySeparator(fields))
            {
                return ReadIntoPropertiesWithSubEntitiesPropertiesHandling(fields);
            }
            else
            {
                List<string> readProperties = new List<string>();
                AddFieldsToCollection(fields, readProperties);
                return readProperties;
            }
        }

        /// <summary>
        /// Hands the string and a space pattern to StringHelper; later steps trim sub-entity names
        /// but not top-level names.
        /// </summary>
        private static string Normalize(string fields)
        {
            return fields = StringHelper.RemoveTextPatternOccurences(fields, " ");
        }

        /// <summary>
        /// Only the numbers of '{' and '}' are compared, not their order: both "a{b}" and "}a{"
        /// pass here, and misplaced braces are left to the later steps.
        /// </summary>
        private static void Validate(string fields)
        {
            Requires.NotNullOrEmpty(fields, "fields");

            int subEntityFieldListingsBeginSeparatorsCount = fields.Count(c => c == '{');
            int subEntityFieldListingsEndSeparatorsCount = fields.Count(c => c == '}');

            if (subEntityFieldListingsBeginSeparatorsCount != subEntityFieldListingsEndSeparatorsCount)
            {
                throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Présence d'erreurs dans la déclaration des propriétés à sérialiser ({0}) : le nombre de séparateur '{1}' et '{2}' relevés dans la chaîne de caractère ne correspondent pas.", fields, '{', '}'));
            }
        }

        /// <summary>
        /// Advances fieldsToSerializeReadingIndex until the remainder holds no brace. For
        /// "Name,Address{Street,City},Age": at 0 the comma at 4 precedes '{' at 12, so Name is
        /// added and the index moves to 5. At 5 the brace comes first, so Address is added,
        /// "Street,City" is applied to its value, and the index moves to 25 and then past the comma
        /// to 26. The remainder "Age" holds no brace and ends the loop.
        /// </summary>
        private List<string> ReadIntoPropertiesWithSubEntitiesPropertiesHandling(string fields)
        {
            bool fieldsReadingCompleted = false;
            int fieldsToSerializeReadingIndex = 0;

            List<string> serializableProps = new List<string>();

            do
            {
                // Checking the remainder also re-runs Validate on it, so an unbalanced tail throws
                // here.
                if (ContainsSomeSubEntitySeparator(fields.Substring(fieldsToSerializeReadingIndex)))
                {
                    int nextSubEntityPropsBeginSeparatorIndex = fields.IndexOf('{', fieldsToSerializeReadingIndex);
                    int nextFieldSeparatorIndex = fields.IndexOf(',', fieldsToSerializeReadingIndex);

                    // The brace belongs to the current name when no comma comes before it.
                    if (nextFieldSeparatorIndex == -1 || nextFieldSeparatorIndex > nextSubEntityPropsBeginSeparatorIndex)
                    {
                        string subEntityPropName = HandleSubEntity(fields, ref fieldsToSerializeReadingIndex);

                        AddFieldsToCollection(subEntityPropName, serializableProps);

                        // s'approche du prochain champ à sérialiser
                        PlaceIndexOnNextProperty(fields, ref fieldsReadingCompleted, ref fieldsToSerializeReadingIndex);
                    }
                    else
                    {
                        // s'approche du prochain champ à sérialiser
                        int stringEndIndexToRead = nextSubEntityPropsBeginSeparatorIndex - fieldsToSerializeReadingIndex;
                        // Finds the last comma before the brace, so the plain names ahead of it
                        // are taken in one batch. For "A,B,C{X}" the backward search from index 5
                        // over 5 characters finds 3, adds "A,B", and resumes at 4 on C.
                        int fieldsToSerializeEndReadingIndex = fields.LastIndexOf(','
                            , nextSubEntityPropsBeginSeparatorIndex
                            , stringEndIndexToRead);

                        string props = fields.Substring(fieldsToSerializeReadingIndex, fieldsToSerializeEndReadingIndex - fieldsToSerializeReadingIndex);

                        AddFieldsToCollection(props, serializableProps);

                        fieldsToSerializeReadingIndex = fieldsToSerializeEndReadingIndex + 1;
                    }
                }
                else
                {
                    // No brace remains, so the rest is split on commas and parsing ends.
                    string prop = fields.Substring(fieldsToSerializeReadingIndex);
                    AddFieldsToCollection(prop, serializableProps);

                    fieldsReadingCompleted = true;
                }
            } while (!fieldsReadingCompleted);

            return serializableProps;
        }

        /// <summary>
        /// After a closing brace, the string must end or the next character must be a comma;
        /// "A{X}B" throws because the comma search from 4 does not land on 4.
        /// </summary>
        private static void PlaceIndexOnNextProperty(string fields, ref bool fieldsReadingCompleted, ref int fieldsToSerializeReadingIndex)
        {
            if (fieldsToSerializeReadingIndex == fields.Length)
            {
                fieldsReadingCompleted = true;
            }
            else
            {
                int nextFieldSeparatorIndex = fields.IndexOf(',', fieldsToSerializeReadingIndex);

                if (nextFieldSeparatorIndex == fieldsToSerializeReadingIndex)
                {
                    fieldsToSerializeReadingIndex = fieldsToSerializeReadingIndex + 1;
                }
                else
                {
                    throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Présence d'erreurs dans la déclaration des propriétés à sérialiser à l'index '{0}' ({1})", fieldsToSerializeReadingIndex, fields));
                }
            }
        }

        /// <summary>
        /// Returns the name ahead of the brace and moves the index past the matching closing brace,
        /// applying the inner list to that property's value on the way.
        /// </summary>
        private string HandleSubEntity(string fields, ref int fieldsToSerializeReadingIndex)
        {
            int nextSubEntityPropsBeginSeparatorIndex = fields.IndexOf('{', fieldsToSerializeReadingIndex);

            int subEntityPropsNameLength = nextSubEntityPropsBeginSeparatorIndex - fieldsToSerializeReadingIndex;

            // read the property name of the subEntity, and configure it
            string subEntityPropName = fields.Substring(fieldsToSerializeReadingIndex, subEntityPropsNameLength).Trim();

            // Rejects an empty name, as in "{X}".
            ValidatePropName(fields, fieldsToSerializeReadingIndex, subEntityPropName);

            // define the serialization filter of the sub entity
            fieldsToSerializeReadingIndex = DetermineSerializationFilterOnSubEntity(subEntityPropName, fields, nextSubEntityPropsBeginSeparatorIndex);

            return subEntityPropName;
        }

        private static void ValidatePropName(string fields, int fieldsToSerializeReadingIndex, string subEntityPropName)
        {
            if (string.IsNullOrEmpty(subEntityPropName))
            {
                throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Présence d'erreurs dans la déclaration des propriétés à sérialiser à l'index '{0}' ({1})", fieldsToSerializeReadingIndex, fields));
            }
        }

        /// <summary>
        /// Returns the index just after the matching '}'. The text between the braces is passed
        /// unparsed to the child, which parses it itself, so each level of nesting adds one
        /// recursive call.
        /// </summary>
        private int DetermineSerializationFilterOnSubEntity(string subEntityPropName, string fields, int nextSubEntityPropsBeginSeparatorIndex)
        {
            int subEntityFieldsToSerializeEndReadingIndex = DetermineSubEntityFieldsToSerializeEndReadingIndex(fields, nextSubEntityPropsBeginSeparatorIndex);

            var sourceValue = FindRealSubEntity(subEntityPropName);

            // generate a new filter on the current filter with "subtabs"
            int serialisationFilterToDefineBeginIndex = nextSubEntityPropsBeginSeparatorIndex + 1;
            string serialisationFilterToDefine = fields.Substring(serialisationFilterToDefineBeginIndex, subEntityFieldsToSerializeEndReadingIndex - serialisationFilterToDefineBeginIndex);

            // An enumerable value gives the same inner list to each item; a string value is itself
            // enumerable, and DefineFilterForChild skips its characters.
            if (sourceValue is IEnumerable)
            {
                foreach (var subEntity in sourceValue as IEnumerable)
                {
                    DefineFilterForChild(subEntity, serialisationFilterToDefine);
                }
            }
            else
            {
                DefineFilterForChild(sourceValue, serialisationFilterToDefine);
            }

            return subEntityFieldsToSerializeEndReadingIndex + 1;
        }

        private static void DefineFilterForChild(object subEntityToHandle, string serialisationFilterToDefine)
        {
            // Only SerializableEntity values carry a filter. Any other value, including the
            // placeholder object from FindRealSubEntity, is left as it is, while its name still
            // stays in the parent list.
            if (subEntityToHandle is SerializableEntity seSource)
            {
                seSource.DefineSerialisationFilter(serialisationFilterToDefine);
            }
            else
            {

            }
        }

        /// <summary>
        /// Looks the value up through PropertyUtils by the given name. If that gives null, it
        /// retries with the declared name of the first property whose upper-cased name matches. A
        /// null result becomes a plain object, so the caller never receives null.
        /// </summary>
        private object FindRealSubEntity(string subEntityPropName)
        {
            var sourceValue = PropertyUtils.GetSourceValue(this, subEntityPropName);

            if (sourceValue == null)
            {
                // if we doesn't find the property, try to find it ignoring case
                var properties = this.GetType().GetProperties();

                foreach (PropertyInfo prop in properties)
                {
                    if (string.Equals(subEntityPropName.ToUpperInvariant(), prop.Name.ToUpperInvariant()))
                    {
                        sourceValue = PropertyUtils.GetSourceValue(this, prop.Name);
                        break;
                    }

                }
            }


            return sourceValue ?? new object();
        }

        /// <summary>
        /// Scans from the '{' at the given index, stepping each time to whichever of the next '{'
        /// or '}' comes first and raising or lowering a balance that starts at 1. For "A{B{C},D}"
        /// from 1: '{' at 3 gives 2, '}' at 5 gives 1, '}' at 8 gives 0, and 8 is returned. Running
        /// out of '}' throws.
        /// </summary>
        private static int DetermineSubEntityFieldsToSerializeEndReadingIndex(string fields, int subEntityFieldsToSerializeBeginReadingIndex)
        {
            int openedBracketBalance = 1; // balance between open brackets '{' & end brackets '}'
            int subEntityFieldsToSerializeEndReadingIndex;

            int nextSubEntityFieldSeparatorIndex = subEntityFieldsToSerializeBeginReadingIndex + 1;

            do
            {
                int subEntityFieldsToSerializeEndSeparatorIndex = fields.IndexOf('}', nextSubEntityFieldSeparatorIndex);

                if (subEntityFieldsToSerializeEndSeparatorIndex == -1)
                {
                    throw new InvalidOperationException(String.Format(System.Globalization.CultureInfo.CurrentCulture, "Présence d'erreurs dans la déclaration des propriétés à sérialiser au niveau de l'index '{0}' ({1}) : mauvaise utilisation des séparateur '{2}' et '{3}.", nextSubEntityFieldSeparatorIndex, fields, '{', '}'));
                }

                int subEntityFieldsToSerializeBeginSeparatorIndex = fields.IndexOf('{', nextSubEntityFieldSeparatorIndex);

                if (subEntityFieldsToSerializeBeginSeparatorIndex == -1 || subEntityFieldsToSerializeBeginSeparatorIndex > subEntityFieldsToSerializeEndSeparatorIndex)
                {
                    openedBracketBalance -= 1;
                    nextSubEntityFieldSeparatorIndex = subEntityFieldsToSerializeEndSeparatorIndex + 1;
                }
                else
                {
                    openedBracketBalance += 1;
                    nextSubEntityFieldSeparatorIndex = subEntityFieldsToSerializeBeginSeparatorIndex + 1;
                }

                subEntityFieldsToSerializeEndReadingIndex = nextSubEntityFieldSeparatorIndex;

            } while (openedBracketBalance != 0);

            return subEntityFieldsToSerializeEndReadingIndex - 1;
        }

        /// <summary>
        /// Any brace in the given text also triggers Validate on that same text.
        /// </summary>
        private static bool ContainsSomeSubEntitySeparator(string fields)
        {
            bool ret = fields.Contains('{') || fields.Contains('}');

            if (ret) Validate(fields);

            return ret;
        }

        /// <summary>
        /// Splits on commas and drops empty entries and exact duplicates, so "a,,b,a" gives a and
        /// b. Names that differ only in case are both kept here and become equal once upper-cased.
        /// </summary>
        private static void AddFieldsToCollection(string fields, List<string> serializableProps)
        {
            string[] split = fields.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string aSplit in split)
            {
                if (!serializableProps.Contains(aSplit))
                {
                    serializableProps.Add(aSplit);
                }
            }
        }
        #endregion
    }
}
