/*
 * Checks the UniversalCPR context's model without a database. The context is built through Open,
 * its metadata is read or its queries are turned into SQL text with ToString, and the tests assert
 * on table names and joins. Other tests drive entity properties whose setters recompute other
 * fields, such as charge totals and validation attempt counters, and read an appointment option
 * back from its text.
 */
using System;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure;
using System.Linq;
using Veldenia.Models;
using Xunit;

namespace Veldenia.Models.Tests
{
    public class ModelTests
    {
        // Nothing here opens a connection: EF loads the EdtModel resources and translates queries.
        private static UniversalCPR Open() => UniversalCPR.Open("127.0.0.1", "UniversalCPR");

        [Fact]
        public void EveryDbSetIsMappedToItsTable()
        {
            using (var db = Open())
            {
                var workspace = ((IObjectContextAdapter)db).ObjectContext.MetadataWorkspace;
                // Picks the public properties whose type is a generic type named DbSet`1, which is
                // how each entity set is exposed.
                var sets = typeof(UniversalCPR).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.Name.StartsWith("DbSet")).ToList();
                Assert.Equal(176, sets.Count);
                foreach (var set in sets)
                {
                    // ToString on an EF query returns its SQL, so a set's SQL names the table it
                    // reads.
                    var sql = ((IQueryable)set.GetValue(db)).ToString();
                    Assert.Contains("[dbo].[" + set.PropertyType.GetGenericArguments()[0].Name + "]", sql);
                }
                // The conceptual model must hold as many entity types as there are sets.
                Assert.True(workspace.GetItems<EntityType>(DataSpace.CSpace).Count == sets.Count);
            }
        }

        [Fact]
        public void BookingQueriesFollowTheNavigations()
        {
            using (var db = Open())
            {
                // Reading through the Activity, Resource and Client navigations has to add a join
                // to each of those tables.
                var sql = db.Schedule_Book.Where(b => b.client_id == 5).Select(b => new { b.Activity.activity_name, b.Resource.resource_name, b.Client.last_name }).ToString();
                Assert.Contains("[dbo].[Activity]", sql);
                Assert.Contains("[dbo].[Resource]", sql);
                Assert.Contains("[dbo].[Client]", sql);
            }
        }

        [Fact]
        public void UsersAreKeyedByNameAndReachedFromTheirParameters()
        {
            using (var db = Open())
            {
                var sql = db.HCAIUserParameters.Where(p => p.IsAvailable).Select(p => new { p.User.StaffName, p.HCAIUserRole.UserRole }).ToString();
                Assert.Contains("[dbo].[User]", sql);
                // The join from parameters to users compares UserName on both sides; the regex
                // accepts any single-digit extent numbers.
                Assert.Matches(@"\[Extent\d\]\.\[UserName\] = \[Extent\d\]\.\[UserName\]", sql);
                Assert.Contains("[dbo].[HCAIUserParameter]", db.Users.Where(u => u.HCAIUserParameters.Any()).ToString());

                // Users of one department are still two entities (027 attaches the users of its list).
                db.Users.Attach(new User { UserName = "ann", DepID = 1 });
                db.Users.Attach(new User { UserName = "bob", DepID = 1 });
                // Both attaches succeed and both users are tracked because their keys, the user
                // names, differ.
                Assert.Equal(2, db.Users.Local.Count);
            }
        }

        [Fact]
        public void ConnectionHelpersReadTheBuiltString()
        {
            using (var db = Open())
            {
                Assert.Equal("127.0.0.1", db.GetServerName());
                Assert.Equal("UniversalCPR", db.GetDatabaseName());
            }
        }

        [Fact]
        public void NewQuantityOnAPointOfCareLineKeepsTheTaxedTotal()
        {
            var charge = new ClientCaseCharge { ItemCategory = "Activity", SelectedServiceCode = new ServiceCode { POCCode = true }, ItemRate = 100, ItemQty = 1, GST = 13 };
            // With a point-of-care code, a new quantity divides the rate so the total holds: 100
            // over 2 gives 50, and 2 × 50 plus 13% GST gives 113.
            charge.NotifyItemQty = 2;
            Assert.Equal(50, charge.ItemRate);
            Assert.Equal(113, charge.Amount);

            // A zero quantity leaves the rate at 50, and Amount then reads back as 0 whatever is
            // assigned to it.
            charge.NotifyItemQty = 0;
            charge.Amount = 10;
            Assert.Equal(50, charge.ItemRate);
            Assert.Equal(0, charge.Amount);
        }

        [Fact]
        public void RepeatedFailedValidationsAreCounted()
        {
            var group = new OhipEdtGroupMailbox { NotifyIsValid = false };
            // Each false assignment, the initializer's included, adds one to the counter, so two
            // give 2; assigning true clears it to null.
            group.NotifyIsValid = false;
            var mailbox = new OhipEdtMailbox { NotifyIsValid = false };
            mailbox.NotifyIsValid = false;
            Assert.Equal((short?)2, group.AttemptCounter);
            Assert.Equal((short?)2, mailbox.AttemptCounter);

            group.NotifyIsValid = true;
            Assert.Null(group.AttemptCounter);
        }

        [Fact]
        public void AppointmentOptionIsReadBackFromItsText()
        {
            var text = new CancelUserAppointmentOption { Value = 24, Type = "hours" }.ToString();
            var option = new CancelUserAppointmentOption();
            option.SetParams(text);
            Assert.Equal(24, option.Value);
            Assert.Equal("hours", option.Type);
        }
    }
}
