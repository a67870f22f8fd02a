using System;
using Limilabs.Mail;

namespace Limilabs.Client.IMAP
{
    /// <summary>
    /// Folder flags.
    /// </summary>
    [Serializable]
    public class FolderFlag : BasicConstant 
    {
        /// <summary>
        /// The name is the exact flag text the server sends, including its leading backslash. The
        /// constructor is internal, so callers outside this assembly use only the instances below.
        /// Names with an X prefix are the non-standard flags, such as \Inbox and \AllMail. The rest
        /// are standard LIST attributes and special-use names. Note that two spellings keep the
        /// server's casing, \Noinferiors and \Noselect.
        /// </summary>
        internal FolderFlag( string name )
            : base( name )
        {
        }


        /// <summary>
        /// \Inbox
        /// </summary>
        public static FolderFlag XInbox = new FolderFlag( @"\Inbox" );

        /// <summary>
        /// \AllMail
        /// </summary>
        public static FolderFlag XAllMail = new FolderFlag( @"\AllMail" );

        /// <summary>
        /// \Important
        /// </summary>
        public static FolderFlag XImportant = new FolderFlag( @"\Important" );

        /// <summary>
        /// \Spam
        /// </summary>
        public static FolderFlag XSpam = new FolderFlag( @"\Spam" );

        /// <summary>
        /// \Starred
        /// </summary>
        public static FolderFlag XStarred = new FolderFlag( @"\Starred" );

        /// <summary>
        /// \All
        /// </summary>
        public static FolderFlag All = new FolderFlag( @"\All" );

        /// <summary>
        /// \Archive
        /// </summary>
        public static FolderFlag Archive = new FolderFlag( @"\Archive" );

        /// <summary>
        /// \Drafts
        /// </summary>
        public static FolderFlag Drafts = new FolderFlag( @"\Drafts" );

        /// <summary>
        /// \Flagged
        /// </summary>
        public static FolderFlag Flagged = new FolderFlag( @"\Flagged" );

        /// <summary>
        /// \Junk
        /// </summary>
        public static FolderFlag Junk = new FolderFlag( @"\Junk" );
        
        /// <summary>
        /// \Sent
        /// </summary>
        public static FolderFlag Sent = new FolderFlag( @"\Sent" );
        
        /// <summary>
        /// \Trash
        /// </summary>
        public static FolderFlag Trash = new FolderFlag( @"\Trash" );

        /// <summary>
        /// \HasChildren
        /// </summary>
        public static FolderFlag HasChildren = new FolderFlag( @"\HasChildren" );

        /// <summary>
        /// \HasNoChildren: there are no child mailboxes.
        /// </summary>
        public static FolderFlag HasNoChildren = new FolderFlag( @"\HasNoChildren" );
        
        /// <summary>
        /// It is not possible for any child mailboxes to exist 
        /// under this name; no child mailboxes MUST exist.
        /// </summary>
        public static FolderFlag NoInferiors = new FolderFlag( @"\Noinferiors" );

        /// <summary>
        /// It is not possible to use this name as a selectable mailbox.
        /// </summary>
        public static FolderFlag NoSelect = new FolderFlag( @"\Noselect" );

        /// <summary>
        /// The mailbox has been marked "interesting" by the server; the mailbox 
        /// probably contains messages that have been added since the last time
        /// the mailbox was selected.
        /// </summary>
        public static FolderFlag Marked = new FolderFlag( @"\Marked" );
        
        /// <summary>
        /// The mailbox does not contain any additional messages since the last 
        /// time the mailbox was selected.
        /// </summary>
        public static FolderFlag Unmarked = new FolderFlag( @"\Unmarked" );
    }
}
