using System;
using System.Collections.Generic;
using IxreVo;
using Xunit;

namespace FendaVik.Tests
{
    public class RuleTests
    {
        [Fact]
        public void GridTableIsPickedByTableThenGridName()
        {
            var description = new GridDataDescription();
            description.AddGridTable(new GridTable { TableName = "Inventory", GridName = "grdBinLocations" });
            description.AddGridTable(new GridTable { TableName = "INVENTORY", GridName = "" });
            description.AddGridTable(new GridTable { TableName = "Other", GridName = "x" });

            Assert.Equal("grdBinLocations", description.GetGridTable("inventory", "GRDBINLOCATIONS").GridName);
            Assert.Equal("", description.GetGridTable("Inventory", GridNames.UseTableWithEmptyGridName).GridName);
            Assert.Equal("x", description.GetGridTable("other", "any").GridName);
            Assert.Throws<Exception>(() => description.GetGridTable("Inventory", "missing"));
        }

        [Fact]
        public void BictionaryLooksKeysUpByValue()
        {
            var names = new Bictionary<string, string> { { "Part_Number", "Part Number" }, { "Tag_Number", "Tag" } };
            Assert.Equal("Tag_Number", names["Tag"]);
            Assert.Throws<KeyNotFoundException>(() => names["Nothing"]);
        }
    }
}
