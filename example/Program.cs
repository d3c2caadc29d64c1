// The caller's part: maps a few streamed tweets, bulk-inserts them and reads them back through Entities.
using System;
using System.Collections.Generic;
using TweetinviCore.Interfaces;
using tweetyzard.dataaccess;
using tweetyzard.dataaccess.DataAccess;
using tweetyzard.domain;
using tweetyzard.utility;

var tweets = new List<TweetStore>();
// The first tweet carries coordinates and the second has null Coordinates, so the second row is
// stored with 0.0 for Longitude and Latitude, as UtilityTests checks for missing coordinates.
foreach (var (id, coordinates) in new[] { (1L, new Coordinates { Longitude = 10.75, Latitude = 59.91 }), (2L, null) })
{
    var dto = new TweetDTO { Id = id, Text = "Rain again", Creator = new User { Location = "Oslo" }, Coordinates = coordinates };
    tweets.Add(Utility.MapStreamedTweetToTweetDomain(new Tweet { Creator = new User { Name = "ann" }, CreatedAt = DateTime.Now, TweetDTO = dto }, "#weather"));
}
// This prints whatever SqlBulkInsert returns, and it has to run before the Entities query below
// for that loop to see the new rows.
Console.WriteLine("SqlBulkInsert: " + DatabaseHelper.SqlBulkInsert("TweetStore", tweets.ConvertToDataTable("TweetStore")));
foreach (TweetStore t in new Entities().TweetStore)
{
    Console.WriteLine($"{t.Id} {t.CreatedAt} {t.SearchPhrase} {t.CreatorName}: {t.Text} ({t.Location} {t.Longitude} {t.Latitude})");
}
