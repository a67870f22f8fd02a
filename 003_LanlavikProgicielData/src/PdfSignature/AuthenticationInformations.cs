/*
 * Holds the signed-in user, the offices they may use, the chosen default office and the user's
 * right for that office. Changing User or DefaultOffice clears the stored right. The right getter
 * recomputes it from User.Rights whenever user, rights and default office are all set.
 */
using System;
using System.Collections.ObjectModel;

namespace Lanlavik.Progiciel.Data.PdfSignature
{
    public class AuthenticationInformations
    {
        #region Fields

        private User _user;
        private ReadOnlyCollection<Office> _offices;
        private Office _defaultOffice;
        private Right _userRightForDefaultOffice;

        #endregion

        #region Properties

        public User User
        {
            get
            {
                return this._user;
            }
            set
            {
                this._user = value;
                this.ResetUserRightForDefaultOffice();
            }
        }

        public ReadOnlyCollection<Office> Offices
        {
            get
            {
                return this._offices;
            }
            set
            {
                this._offices = value;
                // The default office is cleared first and set again only when the list holds
                // exactly one office; a null, empty or longer list leaves it null, and the stored
                // right cleared through the DefaultOffice setter.
                this.DefaultOffice = null;
                if ((this._offices != null) && (this._offices.Count == 1))
                {
                    this.DefaultOffice = this._offices[0];
                }
            }
        }

        public Office DefaultOffice
        {
            get
            {
                return this._defaultOffice;
            }
            set
            {
                this._defaultOffice = value;
                this.ResetUserRightForDefaultOffice();
            }
        }

        public Right UserRightForDefaultOffice
        {
            get
            {
                if ((this.DefaultOffice != null)
                    && (this.User != null)
                    && (this.User.Rights != null))
                {
                    // Every right is visited, so when several match the default office's id, the
                    // last one in the list wins; Object.Equals also treats two null ids as equal.
                    foreach (Right right in this.User.Rights)
                    {
                        if (Object.Equals(right.OfficeId, this.DefaultOffice.Id))
                        {
                            this._userRightForDefaultOffice = right;
                        }
                    }
                }
                // When nothing matches, the field keeps its current value, which is null after any
                // change of user or default office.
                return this._userRightForDefaultOffice;
            }
        }

        #endregion

        #region Methods

        internal void ResetUserRightForDefaultOffice()
        {
            this._userRightForDefaultOffice = null;
        }

        #endregion
    }
}
