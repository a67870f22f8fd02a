/*
 * Builds the thread tree from the last '* THREAD' line. The text is parsed into parentheses
 * groups, and ParseChildren and CreateThread walk them recursively. Each number is stored as a UID
 * or a message number depending on ResultType, which defaults to Uids and must be set before
 * GetThreads.
 */
using System;
using System.Collections.Generic;
using Limilabs.Client.IMAP.Infrastructure;
using Limilabs.Infrastructure;

namespace Limilabs.Client.IMAP.Response
{
    class ThreadResponse : ResponseBase
    {
        public ResultType ResultType { get; set; }

        public ThreadResponse( ImapResponse response )
            : base( response, "* THREAD ")
        {
            ResultType = ResultType.Uids;
        }

        public List<MessageThread> GetThreads()
        {
            var result = new List<MessageThread>();

            string threads = GetResponseLine();

            if (string.IsNullOrEmpty( threads ))
                return result;

            return ParseChildren( new ParenthesesTreeParser( threads ).Parse() );
        }

        private List<MessageThread> ParseChildren( List<ParenthesesTreeElement> list )
        {
            var result = new List<MessageThread>();

            if (list.Count == 0) 
                return result;

            var tmp = new List<ParenthesesTreeElement>(list);

            // A leading number starts a chain in which that message gets everything after it as
            // children. A group '3 6 (4 23)(44 7 96)' gives 3, then 6, which has two branches: 4
            // then 23, and 44 then 7 then 96.
            if ( tmp[0].IsLeaf )
            {
                var thread = new MessageThread();
                SetIdOn(thread, tmp[0].Value);
                
                result.Add( thread );

                tmp.RemoveAt(0);

                thread.Children.AddRange(ParseChildren(tmp));

                return result;
            }
           
            // With no leading number, each element becomes a separate branch.
            foreach( var branch in list )
            {
                result.Add( CreateThread(branch) );
            }

            return result;
        }

        private MessageThread CreateThread( ParenthesesTreeElement root )
        {
            var result = new MessageThread();

            var tmp = new List<ParenthesesTreeElement>( root.Children );

            // A group that does not start with a number gives a node with neither UID nor message
            // number, holding the subgroups as its children.
            if ( tmp[0].IsLeaf )
            {
                SetIdOn( result, tmp[0].Value );
                tmp.RemoveAt( 0 );
            }

            result.Children.AddRange(ParseChildren(tmp));

            return result;
        }

        private void SetIdOn( MessageThread thread, string value )
        {
            long id = long.Parse( value );

            switch ( ResultType )
            {
                case ResultType.Uids:
                    thread.UID = id;
                    break;
                case ResultType.Numbers:
                    thread.MessageNumber = id;
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
