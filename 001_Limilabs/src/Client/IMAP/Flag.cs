using System;
using Limilabs.Infrastructure;

// ReSharper disable CheckNamespace
namespace Limilabs.Client.IMAP
// ReSharper restore CheckNamespace
{
    /// <summary>
    /// Message flag.
    /// </summary>
    [Serializable]
    public class Flag
    {
        #region Static Fields

        ///<summary>
        /// All flags.
        ///</summary>
        public static readonly Flag All =
            new Flag(@"\ALL");

        ///<summary>
        /// Messages that have been read.
        ///</summary>
        public static readonly Flag Seen =
            new Flag(@"\SEEN");

        ///<summary>
        /// New messages. 
        ///</summary>
        public static readonly Flag New =
            new Flag(@"\NEW");

        ///<summary>
        /// Messages that have been added to the mailbox since the last time the flags were set. 
        ///</summary>
        public static readonly Flag Recent =
            new Flag(@"\RECENT");

        ///<summary>
        /// Messages that are not recent. 
        ///</summary>
        public static readonly Flag Old =
            new Flag(@"\OLD");

        ///<summary>
        /// Messages designated as drafts by the email software.
        ///</summary>
        public static readonly Flag Draft =
            new Flag(@"\DRAFT");

        ///<summary>
        /// Messages that have been marked as deleted but not yet been removed from the mailbox. 
        ///</summary>
        public static readonly Flag Deleted =
            new Flag(@"\DELETED");

        ///<summary>
        /// “Flagged” or marked as important.
        ///</summary>
        public static readonly Flag Flagged =
            new Flag(@"\FLAGGED");

        ///<summary>
        /// Messages that have responded to. 
        ///</summary>
        public static readonly Flag Answered =
            new Flag(@"\ANSWERED");

        ///<summary>
        /// Messages that have not been read yet.
        ///</summary>
        public static readonly Flag Unseen =
            new Flag(@"\UNSEEN");

        ///<summary>
        /// Messages that have not been replied to.
        ///</summary>
        public static readonly Flag Unanswered =
            new Flag(@"\UNANSWERED");

        ///<summary>
        /// Messages that are not marked as deleted.
        ///</summary>
        public static readonly Flag Undeleted =
            new Flag(@"\UNDELETED");

        ///<summary>
        /// Messages that are not not marked as draft.
        ///</summary>
        public static readonly Flag Undraft =
            new Flag(@"\UNDRAFT");

        ///<summary>
        /// Messages that are not marked as as flagged or as not important.
        ///</summary>
        public static readonly Flag Unflagged =
            new Flag(@"\UNFLAGGED");

        ///<summary>
        /// Star flag (\*).
        ///</summary>
        public static readonly Flag Star = new Flag(@"\*");

        #endregion

        #region Properties

        ///<summary>
        /// Gets a value indicating whether this is a system message flag.
        ///</summary>
        public bool IsSystemFlag
        {
// ReSharper disable AssignNullToNotNullAttribute
            get;
            private set;
// ReSharper restore AssignNullToNotNullAttribute
        }

        ///<summary>
        /// Name without backslash.
        ///</summary>
        public string Name
        {
// ReSharper disable AssignNullToNotNullAttribute
            get;
            private set;
// ReSharper restore AssignNullToNotNullAttribute
        }

        ///<summary>
        /// Name with backslash (if needed).
        ///</summary>
        public string FullName
        {
// ReSharper disable AssignNullToNotNullAttribute
            get;
            private set;
// ReSharper restore AssignNullToNotNullAttribute
        }

        #endregion

        ///<summary>
        /// Creates new message flag.
        ///</summary>
        ///<param name="name">Message flag name</param>
        public Flag(string name)
        {
            // A name that starts with a backslash is a system flag. Name drops the backslash,
            // while FullName keeps the name exactly as given.
            Argument.IsNotNull(name, "name");

            IsSystemFlag = name.StartsWith(@"\", StringComparison.Ordinal);
            Name = IsSystemFlag ? name.Substring(1) : name;
            FullName = name;
        }

        ///<summary>
        /// Comparison metod.
        ///</summary>
        ///<param name="other">Object to compare with.</param>
        ///<returns>True if objects are equal.</returns>
        public bool Equals(Flag other)
        {
            if (ReferenceEquals(null, other)) return false;
            if (ReferenceEquals(this, other)) return true;
            // Comparison uses FullName, so "\Seen" and "Seen" are different flags.
            return CaseInsensitive.AreEqual(other.FullName, FullName);
        }

        ///<summary>
        /// Comparison method.
        ///</summary>
        ///<param name="obj">Object to compare with.</param>
        ///<returns>True if objects are equal.</returns>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            // An exact type check, so a subclass is never equal to a Flag.
            if (obj.GetType() != typeof (Flag)) return false;
            return Equals((Flag) obj);
        }

        ///<summary>
        /// Returns the hash code.
        ///</summary>
        ///<returns>
        /// A 32-bit signed integer hash code.
        ///</returns>
        public override int GetHashCode()
        {
            // Hashes Name, which has no backslash, while Equals compares FullName. Equal flags
            // still hash the same.
            return Name.ToUpperInvariant().GetHashCode();
        }

        ///<summary>
        /// Comparision method.
        ///</summary>
        ///<param name="left">First flag.</param>
        ///<param name="right">Second flag.</param>
        ///<returns>True if flags are equal.</returns>
        public static bool operator ==(Flag left, Flag right)
        {
            // Object.Equals handles null on either side and then calls the override.
            return Equals(left, right);
        }

        ///<summary>
        /// Comparision method.
        ///</summary>
        ///<param name="left">First flag.</param>
        ///<param name="right">Second flag.</param>
        ///<returns>True if flags are not equal.</returns>
        public static bool operator !=(Flag left, Flag right)
        {
            return !Equals(left, right);
        }

        ///<summary>
        /// Returns flag name: with slash if needed.
        ///</summary>
        public override string ToString()
        {
            return FullName;
        }
    }
}
