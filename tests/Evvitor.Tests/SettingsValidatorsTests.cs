/*
 * Checks AgentOverallSettingsViewModel.Validate: an agent with a name passes, and a null Nazwa
 * gives exactly one error on that property with its message.
 */
using Evvitor.API.Validators;
using Evvitor.API.ViewModels;
using Xunit;

namespace Evvitor.Tests;

public class SettingsValidatorsTests
{
    [Fact]
    public void OverallSettingsWithNameAreValid()
    {
        var result = new AgentOverallSettingsViewModel { Id = 3, Nazwa = "Agent 3", IdKlienta = 7 }.Validate();

        Assert.True(result.IsValid);
    }

    [Fact]
    public void OverallSettingsWithoutNameAreInvalid()
    {
        var result = new AgentOverallSettingsViewModel { Id = 3, Nazwa = null, IdKlienta = 7 }.Validate();

        Assert.False(result.IsValid);
        // Assert.Single also fails if any other property is reported.
        var error = Assert.Single(result.Errors);
        Assert.Equal("Nazwa", error.PropertyName);
        Assert.Equal("Należy podać nazwę agenta.", error.ErrorMessage);
    }
}
