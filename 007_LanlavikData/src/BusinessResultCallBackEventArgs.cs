/*
 * Exposes the base callback argument's business result typed as BusinessResult, built from command
 * and arguments or copied from another callback argument.
 */
using Lanlavik.ComponentModel;

namespace Lanlavik.Data
{
    public class BusinessResultCallBackEventArgs : CallBackEventArgs
    {
        /// <summary>
        /// Le résultat métier !
        /// </summary>
        public new BusinessResult BusinessResult
        {
            // Yields null when the base holds a result of another type.
            get { return base.BusinessResult as BusinessResult; }
            set { base.BusinessResult = value; }
        }

        public BusinessResultCallBackEventArgs(string command, string arguments)
            : base(command, arguments)
        {
            ;
        }

        public BusinessResultCallBackEventArgs(CallBackEventArgs e)
            :this(e.Command, e.Arguments)
        {
            this.BusinessResult = e.BusinessResult as BusinessResult;
        }

    }
}
