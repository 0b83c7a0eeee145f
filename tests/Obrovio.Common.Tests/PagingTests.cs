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

        Assert.Equal(new[] { "a", "b", "c" }, parameters.GetAllFilters().Take(10).Select(f => f.field));
        Assert.Equal(third, parameters.filter.logic);
    }

    static void Add(PageRequestParameters parameters, string field, FilterLogic logic)
    {
        if (logic == FilterLogic.and)
            parameters.AddAndFilterExpression(field, FilterOperator.eq, 1);
        else
            parameters.AddOrFilterExpression(field, FilterOperator.eq, 1);
    }
}
