/*
 * Holds a page of Facebook app requests, each carrying a sender, a recipient and an encoded data
 * string. ParseData must run before FromPlayerId and RequestType are read, because it decodes each
 * data string with Protobufs.ToData into AppRequestData. Until then those two return null and the
 * enum's zero value. Both list loops throw NullReferenceException if data itself is null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Prime31;
using TrollsModel;

public class FacebookAppRequestResult
{
    public List<Data> data;
    public FacebookResultsPaging paging;

    public override string ToString()
    {
        var sb = new StringBuilder();
        sb.AppendLine("[");
        foreach (var d in data)
        {
            sb.AppendLine(d.ToString());
        }
        sb.AppendLine("]");
        return sb.ToString();
    }

    public void ParseData()
    {
        foreach (var d in data)
        {
            d.ParseData();
        }
    }

    public class Data
    {
        public string id;
        public string data;
        public User from;
        public User to;
        public string created_time;
        private AppRequestData appRequestData;

        /// <summary>
        /// These accessors return null instead of throwing when from or to was absent.
        /// </summary>
        public string FromFacebookId { get { return from != null ? from.id : null; } }
        public string FromFacebookName { get { return from != null ? from.name : null; } }
        public string ToFacebookId { get { return to != null ? to.id : null; } }

        public string FromPlayerId { get { return appRequestData != null ? appRequestData.PlayerId : null; } }
        /// <summary>
        /// When nothing was parsed, the literal 0 yields the enum's zero value.
        /// </summary>
        public AppRequestData.AppRequestType RequestType { get { return appRequestData != null ? appRequestData.Type : 0; } }

        public void ParseData()
        {
            // Requests without a data string are skipped, leaving appRequestData null so the
            // derived properties fall back to null and zero.
            if (string.IsNullOrEmpty(data))
            {
                return;
            }
            appRequestData = Protobufs.ToData<AppRequestData>(data);
            if (appRequestData == null)
            {
                
            }
        }

        public override string ToString()
        {
            return "{" +
                   "id:" + id +
                   ", RequestType:" + RequestType +
                   ", FromPlayerId:" + FromPlayerId +
                   ", FromFacebookId:" + FromFacebookId +
                   ", FromFacebookName:" + FromFacebookName +
                   ", CreatedTime:" + created_time +
                   "}";
        }

        public class User
        {
            public string id;
            public string name;
        }
    }
}
