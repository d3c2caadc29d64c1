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
    internal static Tweet NewTweet(long id, bool withCoordinates) => new Tweet
    {
        Creator = new User { Name = "ann" },
        CreatedAt = new DateTime(2015, 3, 1, 12, 0, 0),
        InReplyToUserId = 7,
        RetweetCount = 3,
        TweetDTO = new TweetDTO
        {
            Id = id, IdStr = id.ToString(), Text = "text " + id, Favorited = true,
            Creator = new User { Name = "dto", Location = "Oslo", FollowersCount = 42, Verified = true, UtcOffset = 3600, TimeZone = "CET" },
            Coordinates = withCoordinates ? new Coordinates { Longitude = 10.75, Latitude = 59.91 } : null
        }
    };

    [Fact]
    public void MapsTweetDtoProfileAndCoordinates()
    {
        TweetStore t = Utility.MapStreamedTweetToTweetDomain(NewTweet(5, true), "#rain");

        Assert.Equal(("#rain", "ann", 5L, "5", "text 5", true), (t.SearchPhrase, t.CreatorName, t.Id, t.IdStr, t.Text, t.Favorited));
        Assert.Equal((new DateTime(2015, 3, 1, 12, 0, 0), 7L, (long?)null, 3), (t.CreatedAt, t.InReplyToUserId, t.InReplyToStatusId, t.RetweetCount));
        Assert.Equal(("Oslo", 42, true, 3600, "CET"), (t.Location, t.FollowersCount, t.Verified, t.UtcOffset, t.TimeZone));
        Assert.Equal((10.75, 59.91), (t.Longitude, t.Latitude));
    }

    [Fact]
    public void MissingPartsLeaveDefaults()
    {
        Assert.Throws<ArgumentNullException>(() => Utility.MapStreamedTweetToTweetDomain(null, "x"));

        TweetStore noDto = Utility.MapStreamedTweetToTweetDomain(new Tweet { Creator = new User { Name = "ann" }, RetweetCount = 3 }, "x");
        Assert.Equal(("x", "ann", 0L, null, 0, DateTime.MinValue), (noDto.SearchPhrase, noDto.CreatorName, noDto.Id, noDto.Text, noDto.RetweetCount, noDto.CreatedAt));

        Tweet bare = NewTweet(6, false);
        bare.TweetDTO.Creator = null;
        TweetStore t = Utility.MapStreamedTweetToTweetDomain(bare, "x");
        Assert.Equal((6L, null, 0, null, 0.0, 0.0), (t.Id, t.Location, t.FollowersCount, t.UtcOffset, t.Longitude, t.Latitude));
    }

    [Fact]
    public void ConvertsTweetsToTableInDeclarationOrder()
    {
        var tweets = new List<TweetStore> { Utility.MapStreamedTweetToTweetDomain(NewTweet(1, true), "a"), new TweetStore { Id = 2 } };
        DataTable table = tweets.ConvertToDataTable("TweetStore");

        Assert.Equal("TweetStore", table.TableName);
        Assert.Equal(typeof(TweetStore).GetProperties().Select(p => p.Name), table.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
        Assert.Equal(typeof(long), table.Columns["InReplyToStatusId"].DataType);
        Assert.Equal(2, table.Rows.Count);
        Assert.Equal((1L, "a", 3600), (table.Rows[0]["Id"], table.Rows[0]["SearchPhrase"], table.Rows[0]["UtcOffset"]));
        Assert.Equal(DBNull.Value, table.Rows[1]["SearchPhrase"]);
        Assert.Equal(DBNull.Value, table.Rows[1]["UtcOffset"]);

        foreach (DataTable empty in new[] { new List<TweetStore>().ConvertToDataTable("e"), ((IList<TweetStore>)null).ConvertToDataTable("n") })
        {
            Assert.Equal((0, 0), (empty.Columns.Count, empty.Rows.Count));
        }
    }
}
