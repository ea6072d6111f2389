/*
 * Bindable comment row: every display field raises PropertyChanged through SetProperty, except
 * UserId, which is a plain property. ShowAllText drives the derived Lines value, and its setter
 * raises Lines as well, so a bound line limit updates when the comment is expanded or collapsed.
 */
using System;
using Xamarin.Forms;

namespace Caldeno.Models
{
    public class Comment : BaseItem
    {
        public string UserId { get; set; }
        /// <summary>
        /// Starts as an empty string rather than null, as do the other text fields.
        /// </summary>
        string _userName = "";
        public string UserName
        {
            get
            {
                return _userName;
            }
            set
            {
                SetProperty(ref _userName, value, nameof(UserName), null);
            }
        }

        string _userAvatar = "";
        public string UserAvatar 
        {
            get
            {
                return _userAvatar;
            }
            set
            {
                SetProperty(ref _userAvatar, value, nameof(UserAvatar), null);
            }
        }
        /// <summary>
        /// DateTime and DateTimeString are stored independently; setting one does not update the
        /// other.
        /// </summary>
        DateTime _dateTime;
        public DateTime DateTime 
        {
            get
            {
                return _dateTime;
            }
            set
            {
                SetProperty(ref _dateTime, value, nameof(DateTime), null);
            }
        }
        string _dateTimeString = "";
        public string DateTimeString
        {
            get
            {
                return _dateTimeString;
            }
            set
            {
                SetProperty(ref _dateTimeString, value, nameof(DateTimeString), null);
            }
        }
        string _text = "";
        public string Text 
        {
            get
            {
                return _text;
            }
            set
            {
                SetProperty(ref _text, value, nameof(Text), null);
            }
        }

        bool _showAllText;
        public bool ShowAllText
        {
            get
            {
                return _showAllText;
            }
            set
            {
                if (SetProperty(ref _showAllText, value, nameof(ShowAllText), null))
                {
                    OnPropertyChanged(nameof(Lines));
                }
            }
        }
        /// <summary>
        /// Two when collapsed; when expanded the value depends on the platform, 0 on iOS and -1
        /// elsewhere, so ShowAllText true on Android gives -1.
        /// </summary>
        public int Lines 
        {
            get
            {
                if (ShowAllText)
                {
                    if (Device.RuntimePlatform == Device.iOS)
                        return 0;
                    return -1;
                }
                return 2;
            }
        }
    }
}
