using MileZa.ModelHelper;
using System;
using Xunit;

namespace MileZa.Tests
{
    /// <summary>
    /// The settings store as the start-up and the window use it, on a database made from the schema.
    /// </summary>
    public class ConfigStoreTests
    {
        [Fact]
        public void StartColumnsAreAddedOnce()
        {
            using (var db = new TestDatabase())
            {
                // This row exists before Category is added, so the default, passed as the quoted
                // SQL literal 'generic', must fill it.
                db.Scalar("INSERT INTO EllaLioEntries ([ParentURL]) VALUES ('a.example')");
                var store = new ConfigKeyHelper();

                for (int start = 0; start < 2; start++)
                {
                    // A second pass over the same calls must find each column already there and
                    // add nothing.
                    store.CreateFieldIfNotExists("UA_Intercept", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                    store.CreateFieldIfNotExists("EllaLioEntries", "Category", "NVARCHAR(64)", false, "'generic'");
                    store.CreateFieldIfNotExists("EllaLioEntries", "BrowserFor", "NVARCHAR(32)", true, string.Empty);
                }

                Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM pragma_table_info('UA_Intercept') WHERE name = 'BrowserFor'"));
                Assert.Equal(1L, db.Scalar("SELECT COUNT(*) FROM pragma_table_info('EllaLioEntries') WHERE name = 'BrowserFor'"));
                Assert.Equal("generic", db.Scalar("SELECT [Category] FROM EllaLioEntries"));
            }
        }

    }
}
