using System;
using System.Data.SqlClient;
using System.Linq;
using TweetinviCore.Interfaces;
using tweetyzard.dataaccess;
using tweetyzard.dataaccess.DataAccess;
using tweetyzard.domain;
using tweetyzard.utility;
using Xunit;

public class DatabaseTests
{
    /// <summary>
    /// Joins every property in declaration order, with nulls shown as "null", so the comparison
    /// covers all columns.
    /// </summary>
    static string Values(TweetStore t) => string.Join("|", typeof(TweetStore).GetProperties().Select(p => p.GetValue(t) ?? "null"));

    [Fact]
    public void BulkInsertedTweetsReadBackThroughEntities()
    {
        var listener = SqlServerStandIn.Start(AppContext.BaseDirectory + "Model.ssdl", 1433);
        try
        {
            // The tweet without a DTO maps to Id 0, which does not clash with ids 1 and 2.
            var tweets = new[] { UtilityTests.NewTweet(1, true), UtilityTests.NewTweet(2, false), new Tweet() }
                .Select(t => Utility.MapStreamedTweetToTweetDomain(t, "#rain")).ToList();

            Assert.True(DatabaseHelper.SqlBulkInsert("TweetStore", tweets.ConvertToDataTable("TweetStore")));
            // Repeating the same ids must fail and add no rows, or the read-back below would hold
            // six.
            Assert.Throws<SqlException>(() => DatabaseHelper.SqlBulkInsert("TweetStore", tweets.ConvertToDataTable("TweetStore")));
            Assert.Equal(tweets.Select(Values), new Entities().TweetStore.ToList().Select(Values));
        }
        finally
        {
            listener.Stop();
        }
    }
}
