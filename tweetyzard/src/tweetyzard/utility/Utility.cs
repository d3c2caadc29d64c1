/*
 * Flattens a streamed Tweetinvi tweet into a TweetStore domain object tagged with the search
 * phrase, and turns a list of objects into a DataTable with one column per public instance
 * property. The two methods share no state. The mapper fills TweetStore from the tweet, its DTO
 * and the DTO's creator and coordinates, skipping any group whose source is null. The converter
 * reads property metadata from the list's first item and writes one row per item.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;
using TweetinviCore.Interfaces;
using tweetyzard.domain;
using System.Reflection;

namespace tweetyzard.utility
{
    public static class Utility
    {
        public static TweetStore MapStreamedTweetToTweetDomain(ITweet streamedTweet, string searchPhrase)
        {
            TweetStore tweet = new TweetStore();
            if (streamedTweet == null)
            {
                throw new ArgumentNullException("ITweet is null");
            }

             // The search phrase is set before any null checks on nested objects. A tweet whose
             // Creator and TweetDTO are both null still yields an object that carries the phrase,
             // with every other field at its default.
             tweet.SearchPhrase = searchPhrase;
            if (streamedTweet.Creator != null)
            {
                tweet.CreatorName = streamedTweet.Creator.Name;
            }
            
            // Several fields in this block are read from the tweet itself, not from TweetDTO, such
            // as CreatedAt and RetweetCount. They are still copied only when TweetDTO is non-null.
            if (streamedTweet.TweetDTO != null)
            { 
                tweet.Id = streamedTweet.TweetDTO.Id;
                tweet.IdStr = streamedTweet.TweetDTO.IdStr;
                tweet.Text = streamedTweet.TweetDTO.Text;
                tweet.Favorited =streamedTweet.TweetDTO.Favorited;
                tweet.CreatedAt = streamedTweet.CreatedAt;
                tweet.Truncated = streamedTweet.Truncated;
                tweet.InReplyToStatusId = streamedTweet.InReplyToStatusId;
                tweet.InReplyToStatusIdStr = streamedTweet.InReplyToStatusIdStr;
                tweet.InReplyToUserId = streamedTweet.InReplyToUserId;
                tweet.InReplyToUserIdStr = streamedTweet.InReplyToUserIdStr;
                tweet.InReplyToScreenName = streamedTweet.InReplyToScreenName;
                tweet.RetweetCount = streamedTweet.RetweetCount;
                tweet.Retweeted = streamedTweet.Retweeted;

                // The profile fields come from the DTO's creator, not from streamedTweet.Creator,
                // which supplied CreatorName above. Each of the two can be null independently, so
                // CreatorName may be set while every profile field stays at its default, or the
                // other way round.
                if (streamedTweet.TweetDTO.Creator != null)
                {
                    tweet.Description = streamedTweet.TweetDTO.Creator.Description;
                    tweet.Location = streamedTweet.TweetDTO.Creator.Location;
                    tweet.GeoEnabled = streamedTweet.TweetDTO.Creator.GeoEnabled;
                    tweet.Url = streamedTweet.TweetDTO.Creator.Url;
                    tweet.StatusesCount = streamedTweet.TweetDTO.Creator.StatusesCount;
                    tweet.FollowersCount = streamedTweet.TweetDTO.Creator.FollowersCount;
                    tweet.FriendsCount = streamedTweet.TweetDTO.Creator.FriendsCount;
                    tweet.Following = streamedTweet.TweetDTO.Creator.Following;
                   tweet.Protected = streamedTweet.TweetDTO.Creator.Protected;
                    tweet.Verified = streamedTweet.TweetDTO.Creator.Verified;
                    tweet.Notifications = streamedTweet.TweetDTO.Creator.Notifications;
                    tweet.ProfileImageUrl = streamedTweet.TweetDTO.Creator.ProfileImageUrl;
                    tweet.ProfileImageUrlHttps = streamedTweet.TweetDTO.Creator.ProfileImageUrlHttps;
                    tweet.FollowRequestSent = streamedTweet.TweetDTO.Creator.FollowRequestSent;
                    tweet.DefaultProfile = streamedTweet.TweetDTO.Creator.DefaultProfile;
                    tweet.DefaultProfileImage = streamedTweet.TweetDTO.Creator.DefaultProfileImage;
                    tweet.FavouritesCount = streamedTweet.TweetDTO.Creator.FavouritesCount;
                    tweet.ListedCount = streamedTweet.TweetDTO.Creator.ListedCount;
                    tweet.ProfileSidebarFillColor = streamedTweet.TweetDTO.Creator.ProfileSidebarFillColor;
                    tweet.ProfileSidebarBorderColor = streamedTweet.TweetDTO.Creator.ProfileSidebarBorderColor;
                    tweet.ProfileBackgroundTitle = streamedTweet.TweetDTO.Creator.ProfileBackgroundTitle;
                    tweet.ProfileBackgroundColor = streamedTweet.TweetDTO.Creator.ProfileBackgroundColor;
                    tweet.ProfileBackgroundImageUrl = streamedTweet.TweetDTO.Creator.ProfileBackgroundImageUrl;
                    tweet.ProfileBackgroundImageUrlHttps = streamedTweet.TweetDTO.Creator.ProfileBackgroundImageUrlHttps;
                    tweet.ProfileTextColor = streamedTweet.TweetDTO.Creator.ProfileTextColor;
                    tweet.ProfileLinkColor = streamedTweet.TweetDTO.Creator.ProfileLinkColor;
                    tweet.ProfileUseBackgroundImage = streamedTweet.TweetDTO.Creator.ProfileUseBackgroundImage;
                    tweet.IsTranslator = streamedTweet.TweetDTO.Creator.IsTranslator;
                    tweet.ShowAllInlineMedia = streamedTweet.TweetDTO.Creator.ShowAllInlineMedia;
                    tweet.ContributorsEnabled = streamedTweet.TweetDTO.Creator.ContributorsEnabled;
                    tweet.UtcOffset = streamedTweet.TweetDTO.Creator.UtcOffset;
                    tweet.TimeZone = streamedTweet.TweetDTO.Creator.TimeZone;
                }

                // Without coordinates, Longitude and Latitude keep their defaults, so no location
                // reads the same as a default position.
                if (streamedTweet.TweetDTO.Coordinates != null)
                {
                    tweet.Longitude = streamedTweet.TweetDTO.Coordinates.Longitude;
                    tweet.Latitude = streamedTweet.TweetDTO.Coordinates.Latitude;
                }

            }
            return tweet;
        }

        /// <summary>
        /// Extension method. A null or empty list gives a table with only its name and invariant
        /// locale set, and no columns or rows.
        /// </summary>
        public static DataTable ConvertToDataTable<T>(this IList<T> listData, string tableName)
        {
            PropertyInfo[] propertyInfo = null;
            if (listData != null && listData.Count > 0)
            {
                // The column set comes from the first item's runtime type, in MetadataToken order.
                // Every later item must expose the same properties, because their values are read
                // through these PropertyInfo objects. A null first item fails here.
                propertyInfo =
                    listData[0].GetType()
                        .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                        .OrderBy(x => x.MetadataToken)
                        .ToArray();
            }
            var table = new DataTable();

            using (table)
            {
                table.Locale = CultureInfo.InvariantCulture;
                table.TableName = tableName;

                var count = propertyInfo == null ? 0 : propertyInfo.LongLength;
                for (var i = 0; i < count; i++)
                {
                    var prop = propertyInfo[i];
                    // Nullable property types are unwrapped because DataColumn cannot take
                    // Nullable<T>. An int? property becomes an int column, and a null value in it
                    // is stored as DBNull.
                    table.Columns.Add(prop.Name, Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType);
                }

                // The buffer is reused for every item. Rows.Add copies the array's values into a
                // new row, so overwriting the buffer on the next pass does not change rows already
                // added.
                var values = new object[table.Columns.Count];

                if (listData != null)
                {
                    foreach (var item in listData)
                    {
                        for (var i = 0; i < values.Length; i++)
                        {
                            // A null property value becomes DBNull.Value, which is how a DataTable
                            // marks a missing cell. A null string property gives DBNull in that
                            // column.
                            values[i] = propertyInfo[i].GetValue(item) ?? DBNull.Value;
                        }

                        table.Rows.Add(values);
                    }
                }
                return table;
            }
        }

    }
}
