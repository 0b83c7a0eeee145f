/*
 * Tests how filters are chained in `PageRequestParameters` and read back by `GetAllFilters`,
 * including after a JSON round trip.
 */
using Obrovio.Common.DAL.Paging;
using Obrovio.Common.Enums;

namespace Obrovio.Common.Tests;

public class PagingTests
{
    [Theory]
    [InlineData(FilterLogic.and, FilterLogic.and, FilterLogic.and)]
    [InlineData(FilterLogic.and, FilterLogic.or, FilterLogic.or)]
    [InlineData(FilterLogic.or, FilterLogic.and, FilterLogic.or)]
    public void EachAddedFilterIsYieldedOnce(FilterLogic first, FilterLogic second, FilterLogic third)
    {
        var parameters = new PageRequestParameters();
        Add(parameters, "a", first);
        Add(parameters, "b", second);
        Add(parameters, "c", third);

        // `Take(10)` bounds the walk, so a filter yielded repeatedly by a cycle fails the
        // assertion instead of looping forever.
        Assert.Equal(new[] { "a", "b", "c" }, parameters.GetAllFilters().Take(10).Select(f => f.field));
        // For all three mixes, the top container's logic ends up as the logic of the last filter
        // added.
        Assert.Equal(third, parameters.filter.logic);
    }

    [Fact]
    public void FiltersSurviveNewtonsoftRoundTrip()
    {
        var parameters = new PageRequestParameters();
        parameters.AddAndFilterExpression("name", FilterOperator.eq, "a \"b\"");
        parameters.AddOrFilterExpression("id", FilterOperator.eq, 5);

        // Only the filter container is serialised. The quoted value checks escaping, and the order
        // of "name" then "id" must survive.
        var json = Newtonsoft.Json.JsonConvert.SerializeObject(parameters.filter);
        var filter = Newtonsoft.Json.JsonConvert.DeserializeObject<FilterContainer>(json);

        var read = new PageRequestParameters { filter = filter }.GetAllFilters().ToList();
        Assert.Equal(new[] { "name", "id" }, read.Select(f => f.field));
        Assert.Equal("a \"b\"", read[0].value);
    }

    /// <summary>
    /// Adds an eq filter with value 1, using the and or or method according to `logic`.
    /// </summary>
    static void Add(PageRequestParameters parameters, string field, FilterLogic logic)
    {
        if (logic == FilterLogic.and)
            parameters.AddAndFilterExpression(field, FilterOperator.eq, 1);
        else
            parameters.AddOrFilterExpression(field, FilterOperator.eq, 1);
    }
}
