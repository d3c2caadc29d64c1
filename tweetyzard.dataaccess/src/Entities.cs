/*
 * Entity Framework context over the connection string named Entities, exposing TweetStore rows.
 */
namespace tweetyzard.dataaccess
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;

    public class Entities : DbContext
    {
        public Entities()
            : base("name=Entities")
        {
        }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Stops Entity Framework from building the model from code, so the model must come
            // from the connection string's metadata.
            throw new UnintentionalCodeFirstException();
        }
    
        public DbSet<tweetyzard.domain.TweetStore> TweetStore { get; set; }
    }
}
