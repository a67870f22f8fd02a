using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace Lanlavik.Progiciel.Data.Licence.IO.BinaryBlock
{
    /// <summary>
    /// Classe permettant de créer un bloc d'écriture "secondaire" en passant par les méthodes natives
    /// </summary>
    internal class BinaryBlock : Lanlavik.DisposableBase, IWriter
    {
        /// <summary>
        /// Parent writer
        /// </summary>
        protected BinaryWriter _parentWriter;

        /// <summary>
        /// The internal stream
        /// </summary>
        protected Stream _internalStream = null;

        /// <summary>
        /// The internal writer
        /// </summary>
        protected BinaryWriter _internalWriter = null;

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryBlock" /> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="dataKind">Kind of the data.</param>
        internal BinaryBlock(IWriter parent, BinaryBlockKind dataKind)
        {
            // Flux mémoire permettant de stocker temporairement les données
            this._internalStream = new MemoryStream();

            // Flux utilisé pour l'écriture des données
            this._internalWriter = new BinaryWriter(this._internalStream);

            // On conserve une référence sur le parent pour ensuite lui ajouter nos données en fin de traitement
            this._parentWriter = parent.Writer;

            // On ajoute le type de donnée à notre writer
            this._internalWriter.Write((int)dataKind);

            // Each block is laid out as a 4-byte kind, a 4-byte length, then the typed values;
            // int.MaxValue below is a placeholder patched on dispose.
            Console.WriteLine((int)dataKind);

            // On réserve 4 octets pour plus tard, on y stockera la longueur de notre série de données
            this._internalWriter.Write(int.MaxValue);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="BinaryBlock" /> class.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <param name="dataKind">Kind of the data.</param>
        /// <param name="referencePosition">The reference position.</param>
        internal BinaryBlock(IWriter parent, BinaryBlockKind dataKind, long referencePosition)
            : this(parent, dataKind)
        {
            // Stockage de la position actuelle du flux de lecture
            int initialPosition = (int)parent.Writer.BaseStream.Position;

            // Déplacement vers le début des donnés de la propriété
            parent.Writer.BaseStream.Position = referencePosition + 4L;

            // Récupération du pointeur sur ces données
            byte[] buffer = new byte[4];
            // The 4 bytes at referencePosition + 4 hold a pointer that must be either unset
            // (int.MaxValue) or already equal to the current position.
            parent.Writer.BaseStream.Read(buffer, 0, 4);
            int pointerPosition = BitConverter.ToInt32(buffer, 0);

            // Si le pointeur ne désigne pas déjà la position actuelle
            if (pointerPosition != initialPosition)
            {
                if (pointerPosition != int.MaxValue)
                {
                    // Any other pointer value means this slot was already filled with another
                    // position, so the write is refused rather than overwriting it.
                    throw new Exception("Problème d'écriture de la licence");
                }

                // Retour au niveau du pointeur et écriture du pointeur
                parent.Writer.BaseStream.Position = referencePosition + 4L;
                // Patches the pointer with the position where this block will be appended, then
                // the stream returns there so the block lands at that offset.
                parent.Writer.Write(initialPosition);
            }

            // Retour à la position initiale du writer de base
            parent.Writer.BaseStream.Position = initialPosition;
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(int value)
        {
            // Every value is prefixed with its 4-byte BinaryValueType so the reader knows how to
            // decode what follows.
            _internalWriter.Write((int)BinaryValueType.Int);
            _internalWriter.Write(value);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(string value)
        {
            _internalWriter.Write((int)BinaryValueType.String);
            // BinaryWriter.Write(string) prefixes the string with its 7-bit encoded byte length
            // and throws on null.
            _internalWriter.Write(value);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(byte[] value)
        {
            _internalWriter.Write((int)BinaryValueType.ByteArray);
            if (value != null)
            {
                _internalWriter.Write(value.Length);
                _internalWriter.Write(value);
            }
            else
            {
                // A null array is written as length 0, so on reading it cannot be told apart from
                // an empty array.
                _internalWriter.Write(0);
            }
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(bool value)
        {
            _internalWriter.Write((int)BinaryValueType.Bool);
            _internalWriter.Write(value);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(DateTime value)
        {
            _internalWriter.Write((int)BinaryValueType.DateTime);
            // Ticks plus Kind are stored so the DateTime rebuilds with the same value and kind.
            _internalWriter.Write(value.Ticks);
            _internalWriter.Write((int)value.Kind);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(DateTime? value)
        {
            // Null is stored as DateTime.MinValue with its own type tag, so a real MinValue and
            // null share the same bytes apart from the tag.
            var realValue = value.HasValue ? value.Value : DateTime.MinValue;
            _internalWriter.Write((int)BinaryValueType.DateTimeNull);
            _internalWriter.Write(realValue.Ticks);
            _internalWriter.Write((int)realValue.Kind);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(double value)
        {
            _internalWriter.Write((int)BinaryValueType.Double);
            _internalWriter.Write(value);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(long value)
        {
            _internalWriter.Write((int)BinaryValueType.Long);
            _internalWriter.Write(value);
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(decimal value)
        {
            _internalWriter.Write((int)BinaryValueType.Decimal);
            _internalWriter.Write(value);
        }

        #region Valeurs nullable

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(bool? value)
        {
            _internalWriter.Write((int)BinaryValueType.NullBool);
            // Nullable values always take fixed size: a HasValue flag then a value, with a zero
            // default written when null so the layout never changes.
            _internalWriter.Write(value.HasValue);
            if (value.HasValue)
            {
                _internalWriter.Write(value.Value);
            }
            else
            {
                bool init = false;
                _internalWriter.Write(init);
            }
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(int? value)
        {
            _internalWriter.Write((int)BinaryValueType.NullInt);
            _internalWriter.Write(value.HasValue);
            if (value.HasValue)
            {
                _internalWriter.Write(value.Value);
            }
            else
            {
                int init = 0;
                _internalWriter.Write(init);
            }
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(double? value)
        {
            _internalWriter.Write((int)BinaryValueType.NullDouble);
            _internalWriter.Write(value.HasValue);
            if (value.HasValue)
            {
                _internalWriter.Write(value.Value);
            }
            else
            {
                double init = 0;
                _internalWriter.Write(init);
            }
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(long? value)
        {
            _internalWriter.Write((int)BinaryValueType.NullLong);
            _internalWriter.Write(value.HasValue);
            if (value.HasValue)
            {
                _internalWriter.Write(value.Value);
            }
            else
            {
                long init = 0;
                _internalWriter.Write(init);
            }
        }

        /// <summary>
        /// Writes the specified value.
        /// </summary>
        /// <param name="value">The value.</param>
        internal virtual void Write(decimal? value)
        {
            _internalWriter.Write((int)BinaryValueType.NullDecimal);
            _internalWriter.Write(value.HasValue);
            if (value.HasValue)
            {
                _internalWriter.Write(value.Value);
            }
            else
            {
                decimal init = 0;
                _internalWriter.Write(init);
            }
        }

        #endregion

        /// <summary>
        /// Writes this instance.
        /// </summary>
        internal virtual void Write()
        {
            // A bare Null tag with no payload.
            _internalWriter.Write((int)BinaryValueType.Null);
        }

        /// <summary>
        /// Disposes the managed resources.
        /// </summary>
        protected override void DisposeManagedResources()
        {
            // The stream always holds at least the 8 header bytes written by the constructor, so
            // this copy runs on every dispose.
            if (this._internalStream.Length >= 1)
            {
                // Positionnement sur la longueur réservée de notre série de données
                this._internalWriter.BaseStream.Position = 4;

                // Calcul de la longueur de notre série de données
                this._internalWriter.Write((int)this._internalStream.Length - 4 - 4);

                //*************************************************************************************************************
                // * Transfert de la séquence dans notre writer parent
                //*************************************************************************************************************

                // Création d'un buffer contenant l'ensemble de nos données
                byte[] buffer = new byte[this._internalStream.Length];
                // The position was left after the length field, so it is reset to copy the whole
                // block from the start.
                this._internalStream.Position = 0;
                this._internalStream.Read(buffer, 0, (int)this._internalStream.Length);

                // Ecriture dans le buffer parent
                this._parentWriter.BaseStream.Write(buffer, 0, (int)this._internalStream.Length);
                // The whole block is appended at the parent's current position, which the
                // referencePosition constructor has set to match the patched pointer.
                this._parentWriter.Flush();
            }
        }

        /// <summary>
        /// Obtient le writer.
        /// </summary>
        /// <value>Le writer.</value>
        public BinaryWriter Writer { get { return this._internalWriter; } }
    }
}
