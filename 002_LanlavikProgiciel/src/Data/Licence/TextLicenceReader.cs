/*
 * Turns a binary licence stream into text by passing three callbacks to the inherited Parse: two
 * receive a block kind and size and act as block openings and closings, and one receives a value
 * kind and its data. ToHumanText writes an indented trace where each value is labelled from a
 * table keyed by block kind and the value's position in that block. It uses a stack of
 * BlockReaderState to keep that position across nested blocks. ToText writes a shorter begin/end
 * listing, and ExtractValuesIn keeps only the values inside one block kind as comma-separated
 * lines, which ExtractModules and ExtractVolumes apply to two fixed kinds.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock;

namespace Lanlavik.Progiciel.Data.Licence
{
    class TextLicenceReader : BinaryBlockReader
    {
        /// <summary>
        /// French label for each value position: the outer key is the block kind, the inner key the
        /// zero-based index of the value among those read so far in that block. Kinds not listed
        /// here, such as Modules or Volumes, get no label.
        /// </summary>
        private readonly Dictionary<BinaryBlockKind, Dictionary<int, string>> blockKindDataDescription = new Dictionary<BinaryBlockKind, Dictionary<int, string>>()
        {
            {
                BinaryBlockKind.Header, new Dictionary<int, string>()
                {
                    { 0, "Numéro de version de la licence" },
                    { 1, "Position bloc fixe" },
                    { 2, "Position bloc variable" }
                }
            },
            {
                BinaryBlockKind.LicenceInformations, new Dictionary<int, string>()
                {
                    { 0, "Identifiant du client" },
                    { 1, "Nom de l'application" },
                    { 2, "Typologie de la cible" },
                    { 3, "Date d'expiration de la licence" },
                    { 4, "Activation requise ?" },
                    { 5, "Identifiant du prestataire" },
                    { 6, "Licence interne ?" },
                    { 7, "Numéro de licence" },
                    { 8, "Licence démo ?" },
                    { 9, "Pays" },
                    { 10, "Licence secondaire" }
                }
            },
            {
                BinaryBlockKind.DomainDescription, new Dictionary<int, string>()
                {
                    { 0, "Identifiant du domaine" },
                    { 1, "Nom du domaine" }
                }
            },
            {
                BinaryBlockKind.Activity, new Dictionary<int, string>()
                {
                    { 0, "Code de l'activité" }
                }
            },
            {
                BinaryBlockKind.Module, new Dictionary<int, string>()
                {
                    { 0, "Code du module" }
                }
            },
            {
                BinaryBlockKind.Activation, new Dictionary<int, string>()
                {
                    { 0, "Application" },
                    { 1, "Date d'activation" },
                    { 2, "Version" },
                    { 3, "Version maximale autorisée" },
                    { 4, "Identifiant machine" }
                }
            },
            {
                BinaryBlockKind.LockingData, new Dictionary<int, string>()
                {
                    { 0, "Date de blocage" },
                    { 1, "Raison du blocage" }
                }
            },
            {
                BinaryBlockKind.TermsOfUse, new Dictionary<int, string>()
                {
                    { 0, "Conditions d'utilisation acceptées par l'utilisateur" }
                }
            },
            {
                BinaryBlockKind.ActivationExpirationInformation, new Dictionary<int, string>()
                {
                    { 0, "Date limite pour activer" }
                }
            },
            {
                BinaryBlockKind.Volume, new Dictionary<int, string>()
                {
                    { 0, "Volumétrie" },
                    { 1, "Volume autorisé" }
                }
            }
        };

        internal TextLicenceReader(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Looks up the label for the value at index currentLine in a block of the given kind. A
        /// missing kind or an index past the table's end both raise KeyNotFoundException, which
        /// becomes an empty label, so a fourth Header value (index 3) prints as ''.
        /// </summary>
        protected virtual string FindDescription(BinaryBlockKind kind, int currentLine)
        {
            try
            {
                return blockKindDataDescription[kind][currentLine];
            }
            catch (KeyNotFoundException)
            {
                return "";
            }
        }


        public virtual string ToHumanText()
        {
            // Each entry keeps the kind and value count of a block that is still open, so the
            // count can be restored when an inner block closes.
            Stack<BlockReaderState> stackState = new Stack<BlockReaderState>();
            StringBuilder s = new StringBuilder();
            int indent = 0;
            int currentLine = 0;
            BinaryBlockKind currentBlockKind = BinaryBlockKind.Undefined;
            BlockHandler documentBegin = (kind, size) =>
            {
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}Début d'un bloc de type {1} de {2} octets", new string(' ', indent * 2), kind, size));
                indent++;
                // A state is pushed only when the kind differs from the current one, and the
                // counter restarts at zero for the new block.
                if (currentBlockKind != kind)
                {
                    currentBlockKind = kind;
                    currentLine = 0;
                    stackState.Push(new BlockReaderState(kind, currentLine));
                }
            };
            BlockHandler documentEnd = (kind, size) =>
            {
                indent--;
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}Fin d'un bloc de type {1} de {2} octets", new string(' ', indent * 2), kind, size));
                // Back in the enclosing block, its saved kind and count come from the new top of
                // the stack, so labels continue where they left off; with an empty stack the
                // counter stays at zero.
                currentLine = 0;
                stackState.Pop();
                if (stackState.Count != 0)
                {
                    BlockReaderState lastState = stackState.Peek();
                    currentLine = lastState.CurrentLine;
                    currentBlockKind = lastState.BlockKind;
                }
            };
            // Labels the value from the current kind and count, then advances the count and saves
            // it into the top state. Example: in a Header block the values get indices 0, 1 and 2,
            // so the third is labelled as the variable block position. A value arriving while no
            // state is on the stack makes Peek throw InvalidOperationException.
            ValueHandler value = (kind, data) =>
            {
                s.AppendLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}'{1}' : {2} => {3}",
                    new string(' ', indent * 2),
                    FindDescription(currentBlockKind, currentLine),
                    kind,
                    data
                ));
                currentLine++;
                stackState.Peek().CurrentLine = currentLine;
            };
            Parse(documentBegin, documentEnd, value);
            return s.ToString();
        }

        /// <summary>
        /// Writes 'begin &lt;kind&gt;' and 'end &lt;kind&gt;' lines around each block, indented two
        /// spaces per nesting level. Each value line is ' : &lt;kind&gt; = &lt;data&gt;' after the
        /// indent, with nothing before the colon. Block sizes are ignored.
        /// </summary>
        public virtual string ToText()
        {
            StringBuilder s = new StringBuilder();
            int indent = 0;
            BlockHandler documentBegin = (kind, size) =>
            {
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}begin {1}", new string(' ', indent * 2), kind));
                indent++;
            };
            BlockHandler documentEnd = (kind, size) =>
            {
                indent--;
                s.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0}end {1}", new string(' ', indent * 2), kind));
            };
            ValueHandler value = (kind, data) =>
            {
                s.AppendLine(string.Format(
                    CultureInfo.InvariantCulture,
                    "{0} : {1} = {2}",
                    new string(' ', indent * 2),
                    kind,
                    data
                ));
            };
            Parse(documentBegin, documentEnd, value);
            return s.ToString();
        }

        /// <summary>
        /// Gathers the data of every value read while a block of kind blocKind is open. Values are
        /// joined by commas, and any block closing inside the target starts a new line, so each
        /// inner block yields one line. Example: a target holding two inner blocks with values x, y
        /// and then z gives 'x,y', a newline, 'z', then a final newline when the target closes.
        /// Values in blocks of other kinds add nothing.
        /// </summary>
        public virtual string ExtractValuesIn(BinaryBlockKind blocKind)
        {
            StringBuilder s = new StringBuilder();
            StringBuilder currentLine = new StringBuilder();
            bool inTheGoodBlock = false;
            // Set by every block end, whatever its kind, and cleared by the first value written
            // after it.
            bool startNewLine = true;
            BlockHandler documentBegin = (kind, size) =>
            {
                if (kind == blocKind)
                {
                    inTheGoodBlock = true;
                }
            };
            BlockHandler documentEnd = (kind, size) =>
            {
                startNewLine = true;
                if (kind == blocKind)
                {
                    inTheGoodBlock = false;
                    // A target block that held no values adds nothing, not even an empty line.
                    if (currentLine.Length > 0)
                    {
                        s.Append(currentLine);
                        s.AppendLine();
                        currentLine.Clear();
                    }
                }
            };
            ValueHandler value = (kind, data) =>
            {
                if (inTheGoodBlock)
                {
                    if (startNewLine)
                    {
                        // The separator goes only between lines, never before the first line of a
                        // target block, since currentLine is cleared when the target closes.
                        if (currentLine.Length != 0)
                        {
                            currentLine.Append(Environment.NewLine);
                        }
                        currentLine.Append(string.Format(
                            CultureInfo.InvariantCulture,
                            "{0}",
                            data
                        ));
                        startNewLine = false;
                    }
                    else
                    {
                        currentLine.Append(string.Format(
                            CultureInfo.InvariantCulture,
                            ",{0}",
                            data
                        ));
                    }
                }
            };
            Parse(documentBegin, documentEnd, value);
            return s.ToString();
        }

        /// <summary>
        /// Comma-separated lines of the values inside Modules blocks, through ExtractValuesIn.
        /// </summary>
        public virtual string ExtractModules()
        {
            return ExtractValuesIn(BinaryBlockKind.Modules);
        }

        /// <summary>
        /// Comma-separated lines of the values inside Volumes blocks, through ExtractValuesIn.
        /// </summary>
        public virtual string ExtractVolumes()
        {
            return ExtractValuesIn(BinaryBlockKind.Volumes);
        }
    }
}
