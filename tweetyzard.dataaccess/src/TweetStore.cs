/*
 * Holds one tweet as a flat row: the search phrase it was found by, the tweet's creator name, the
 * tweet and DTO fields, the DTO creator's profile, and its longitude and latitude.
 * ConvertToDataTable names its columns after these properties in reflection order, as UtilityTests
 * asserts, so adding, removing or reordering one changes the table passed to SqlBulkInsert.
 */
namespace tweetyzard.domain
{
    using System;

    public class TweetStore
    {
        /// <summary>
        /// Copied from TweetDTO.Id; it stays 0 when the tweet has no DTO.
        /// </summary>
        public long Id { get; set; }
        public string SearchPhrase { get; set; }
        /// <summary>
        /// Comes from the tweet's Creator.Name, not from TweetDTO.Creator.
        /// </summary>
        public string CreatorName { get; set; }
        public string IdStr { get; set; }
        public string Text { get; set; }
        public bool Favorited { get; set; }
        public DateTime CreatedAt { get; set; }
        public bool Truncated { get; set; }
        public long? InReplyToStatusId { get; set; }
        public string InReplyToStatusIdStr { get; set; }
        public long? InReplyToUserId { get; set; }
        public string InReplyToUserIdStr { get; set; }
        public string InReplyToScreenName { get; set; }
        public int RetweetCount { get; set; }
        public bool Retweeted { get; set; }
        /// <summary>
        /// These are profile fields; UtilityTests shows Location, FollowersCount, UtcOffset and
        /// TimeZone taken from TweetDTO.Creator and left at their defaults when it is null.
        /// </summary>
        public string Description { get; set; }
        public string Location { get; set; }
        public bool GeoEnabled { get; set; }
        public string Url { get; set; }
        public int StatusesCount { get; set; }
        public int FollowersCount { get; set; }
        public int FriendsCount { get; set; }
        public bool Following { get; set; }
        public bool Protected { get; set; }
        public bool Verified { get; set; }
        public bool Notifications { get; set; }
        public string ProfileImageUrl { get; set; }
        public string ProfileImageUrlHttps { get; set; }
        public bool FollowRequestSent { get; set; }
        public bool DefaultProfile { get; set; }
        public bool DefaultProfileImage { get; set; }
        public int FavouritesCount { get; set; }
        public int ListedCount { get; set; }
        public string ProfileSidebarFillColor { get; set; }
        public string ProfileSidebarBorderColor { get; set; }
        public bool ProfileBackgroundTitle { get; set; }
        public string ProfileBackgroundColor { get; set; }
        public string ProfileBackgroundImageUrl { get; set; }
        public string ProfileBackgroundImageUrlHttps { get; set; }
        public string ProfileTextColor { get; set; }
        public string ProfileLinkColor { get; set; }
        public bool ProfileUseBackgroundImage { get; set; }
        public bool IsTranslator { get; set; }
        public bool ShowAllInlineMedia { get; set; }
        public bool ContributorsEnabled { get; set; }
        public int? UtcOffset { get; set; }
        public string TimeZone { get; set; }
        /// <summary>
        /// These are plain doubles, so a tweet without coordinates stores 0.0 in both, as
        /// UtilityTests checks.
        /// </summary>
        public double Longitude { get; set; }
        public double Latitude { get; set; }
    }
}
