namespace Obrovio.Common.Security.ExternalLogins
{
}
