using System;
using System.Collections.Generic;
using System.Text;
using BestHTTP.JSON;
using Org.BouncyCastle.Utilities.Date;

namespace Obvodor {
    public class LocalNotification  {
        #region Public Fields
        
        /// <summary>
        /// An optional, application-specific dictionary of data to pass with the notification.
        /// If you define a our-own class to store key/value pairs you have to implement IDictionary to be able to store instances.
        /// </summary>
        public System.Collections.IDictionary userInfo;

        /// <summary>
        /// The date and time when the system should deliver the notification.
        /// Must contain a local time zone.
        /// </summary>
        public DateTime fireDate;


        /// <summary>
        /// The text of the notification.
        /// </summary>
		public string alertBody;

        public int id;

		protected string alertTitle;


        public CalendarUnit repeatInterval;
        
        #endregion
        
        public void SetAlertTitle(string alertTitle) {
            this.alertTitle = alertTitle;
        }

        /// <summary>
        /// id, title and text are required. A missing key or a failed cast stops parsing, but the
        /// fields already set are kept.
        /// </summary>
        public static LocalNotification FromJSON(Dictionary<string, object> json) {
            var notif = new LocalNotification();
            try {
                notif.id = Convert.ToInt32(json["id"]);
                notif.alertTitle = (string)json["title"];
                notif.alertBody = (string)json["text"];
                object data;
                //Look for extra data
                if(json.TryGetValue("data", out data)) {
                    // Every value under "data" must be a string. If "data" is not an object, the
                    // loop throws, and userInfo is left as an empty dictionary.
                    notif.userInfo = new Dictionary<string, string>();
                    foreach(var child in data as Dictionary<string, object>) {
                        notif.userInfo.Add(child.Key, (string)child.Value);
                    }
                }
            }
            catch {
                //Ignore, partial data is still OK
            }
            return notif;
        }

        

        public string ToJSONString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("{");
            sb.AppendFormat("\"id\":{0},", id);
            sb.AppendFormat("\"title\":{0},", Json.Encode(alertTitle ?? ""));
            sb.AppendFormat("\"text\":{0},", Json.Encode(alertBody ?? ""));
            // fireDate is converted to UTC first, and an Unspecified kind is treated as local.
            // Dividing the milliseconds by 1000 gives whole Unix seconds, so fractional seconds
            // are dropped.
            sb.AppendFormat("\"at\":{0}", DateTimeUtilities.DateTimeToUnixMs(fireDate.ToUniversalTime())/1000);
            // A repeatInterval of 0 means no repeat. Otherwise the value is written by its enum
            // name.
            if(repeatInterval != 0) sb.AppendFormat(",\"every\":\"{0}\"", repeatInterval.ToString());
            // The "data" key is only written when userInfo has entries.
            if(userInfo != null && userInfo.Count > 0) sb.AppendFormat(",\"data\":{0}", Json.Encode(userInfo));
            sb.Append(",\"icon\":\"res://app_icon.png\",\"smallIcon\":\"res://notifications_small.png\",\"ongoing\":false,\"autoClear\":true,\"led\":'FFFFFF'");
            sb.Append("}");
            return sb.ToString();
        }
    }
}
