/*
 * Tests Utility.MapStreamedTweetToTweetDomain and the ConvertToDataTable extension on TweetStore
 * lists. The NewTweet fixture gives the tweet and its DTO different creators ("ann" and "dto"), so
 * the assertions show that CreatorName comes from the tweet while Location and other profile
 * fields come from TweetDTO.Creator. Other cases cover a null tweet, a missing DTO, a missing DTO
 * creator, missing coordinates, and empty or null lists.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using TweetinviCore.Interfaces;
using tweetyzard.domain;
using tweetyzard.utility;
using Xunit;

public class UtilityTests
{
    /// <summary>
    /// DatabaseTests also uses this fixture; passing false for withCoordinates leaves Coordinates
    /// null.
    /// </summary>
    internal static Tweet NewTweet(long id, bool withCoordinates) => new Tweet
    {
        Creator = new User { Name = "ann" },
        CreatedAt = new DateTime(2015, 3, 1),
        InReplyToUserId = 7,
        RetweetCount = 3,
        TweetDTO = new TweetDTO
        {
            Id = id, Text = "text", Favorited = true,
            Creator = new User { Name = "dto", Location = "Oslo", FollowersCount = 42, UtcOffset = 3600, TimeZone = "CET" },
            Coordinates = withCoordinates ? new Coordinates { Longitude = 10.75, Latitude = 59.91 } : null
        }
    };

    [Fact]
    public void MapsTweetDtoProfileAndCoordinates()
    {
        TweetStore t = Utility.MapStreamedTweetToTweetDomain(NewTweet(5, true), "#rain");

        Assert.Equal(("#rain", "ann", 5L, "text", true, new DateTime(2015, 3, 1), 7L, 3), (t.SearchPhrase, t.CreatorName, t.Id, t.Text, t.Favorited, t.CreatedAt, t.InReplyToUserId, t.RetweetCount));
        Assert.Equal(("Oslo", 42, 3600, "CET", 10.75, 59.91), (t.Location, t.FollowersCount, t.UtcOffset, t.TimeZone, t.Longitude, t.Latitude));
    }

    [Fact]
    public void MissingPartsLeaveDefaults()
    {
        Assert.Throws<ArgumentNullException>(() => Utility.MapStreamedTweetToTweetDomain(null, "x"));

        TweetStore noDto = Utility.MapStreamedTweetToTweetDomain(new Tweet { Creator = new User { Name = "ann" }, RetweetCount = 3 }, "x");
        // Without a DTO, only SearchPhrase and CreatorName are filled; even RetweetCount, set to 3
        // on the tweet, stays 0.
        Assert.Equal(("x", "ann", 0L, 0), (noDto.SearchPhrase, noDto.CreatorName, noDto.Id, noDto.RetweetCount));

        Tweet bare = NewTweet(6, false);
        bare.TweetDTO.Creator = null;
        TweetStore t = Utility.MapStreamedTweetToTweetDomain(bare, "x");
        // Id still comes from the DTO, while the profile fields and both coordinates keep their
        // defaults.
        Assert.Equal((6L, null, 0, null, 0.0, 0.0), (t.Id, t.Location, t.FollowersCount, t.UtcOffset, t.Longitude, t.Latitude));
    }

    [Fact]
    public void ConvertsTweetsToTableInDeclarationOrder()
    {
        DataTable table = new List<TweetStore> { Utility.MapStreamedTweetToTweetDomain(NewTweet(1, true), "a"), new TweetStore() }.ConvertToDataTable("T");

        Assert.Equal(typeof(TweetStore).GetProperties().Select(p => p.Name), table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        // A long? property gives a long column, so nullable types unwrap to their underlying type.
        Assert.Equal(typeof(long), table.Columns["InReplyToStatusId"].DataType);
        Assert.Equal((1L, "a", 3600), (table.Rows[0]["Id"], table.Rows[0]["SearchPhrase"], table.Rows[0]["UtcOffset"]));
        Assert.Equal((DBNull.Value, DBNull.Value), (table.Rows[1]["SearchPhrase"], table.Rows[1]["UtcOffset"]));

        // Neither an empty list nor a null list yields any column or row.
        foreach (DataTable empty in new[] { new List<TweetStore>().ConvertToDataTable("e"), ((IList<TweetStore>)null).ConvertToDataTable("n") })
        {
            Assert.Equal((0, 0), (empty.Columns.Count, empty.Rows.Count));
        }
    }
}
