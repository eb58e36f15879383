/*
 * Holds a message's content type, length and optional custom headers, with value equality based
 * only on the type and length.
 */
using System;
using System.Collections.Generic;
 
namespace TelreRex.Analytics.SDK
{
    class MessageHeader : IEquatable<MessageHeader>
    {
        public static readonly MessageHeader Empty = new MessageHeader();
        public string ContentType { get; internal set; }
        public int ContentLength { get; internal set; }
        public Dictionary<string, string> CustomHeaders { get; internal set; }
        /// <summary>
        /// CustomHeaders is ignored here, so two headers with the same type and length are equal
        /// even when their custom headers differ. A header with a null ContentType and a zero
        /// length therefore equals Empty.
        /// </summary>
        public bool Equals(MessageHeader other)
        {
            return string.Equals(ContentType, other.ContentType) && ContentLength == other.ContentLength;
        }
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))
            {
                return false;
            }
            return obj is MessageHeader && Equals((MessageHeader)obj);
        }
        public override int GetHashCode()
        {
            unchecked
            {
                // The hash combines the same two fields that Equals compares, so equal headers
                // hash alike. The unchecked block lets the multiply by 397 wrap around instead of
                // throwing.
                return ((ContentType != null ? ContentType.GetHashCode() : 0) * 397) ^ ContentLength;
            }
        }
    }
}
