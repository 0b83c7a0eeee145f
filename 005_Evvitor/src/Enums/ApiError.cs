/*
 * Error codes for the API, backed by short. Every member is negative, and each value is written
 * out, so reordering members does not change any number. Codes -1 through -53 run without gaps,
 * while the internal server error stands alone at -999, at the far end of the range the existing
 * comment gives. Renumbering a member would change what any stored or sent code means.
 */
namespace Evvitor.Enums
{
    //Zakres błędów: (-1, -999).
    public enum ApiError : short
    {
        /// <summary>
        /// Kept apart from the sequential codes, so growing the sequence does not reach it for a
        /// long way.
        /// </summary>
        Error_InternalServerError = -999,
        Error_AgentNotFound = -1,
        Error_AgentSave = -2,
        Error_InvalidAgentId = -3,
        Error_AgentDelete = -4,
        Error_NoAccessToAgent = -5,
        Error_ClosingAlarmsSettingsNotFound = -6,
        Error_InvalidClosingAlarmsSettingsId = -7,
        Error_DeathAlarmsSettingsNotFound = -8,
        Error_InvalidDeathAlarmsSettingsId = -9,
        Error_OtherAlarmsSettingsNotFound = -10,
        Error_ClamsSettingsNotGiven = -11,
        Error_AutocalibrationNotFound = -12,
        Error_AgentStatusNotFound = -13,
        Error_AgentsSecretsNotFound = -14,
        Error_DifferentLocalPasswords = -15,
        Error_LocalPasswordSave = -16,
        Error_OdczytyBulkSave = -17,
        Error_ChannelNumberOutOfRange = -18,
        Error_OdczytyNotFound = -19,
        Error_KlientNotFound = -20,
        Error_NotificationSettingsSave = -21,
        Error_KlientHasActiveAgents = -22,
        Error_KlientDelete = -23,
        Error_KlientSave = -24,
        Error_KlientIsDisabled = -25,
        Error_User_DifferentPasswords = -26,
        Error_User_RoleNotGiven = -27,
        Error_User_KlientIdNotGiven = -28,
        Error_User_UnknownRole = -29,
        Error_InvalidUserId = -30,
        Error_User_NewPasswordNotGiven = -31,
        Error_User_PasswordChange = -32,
        Error_NoAccess = -33,
        Error_UserIsAgent = -34,
        Error_UserNotFound = -35,
        Error_User_CreationFailed = -36,
        Error_UsersExternalAuthenticationClientsSave = -37,
        Error_UserDelete = -38,
        Error_ParametersNotGiven = -39,
        Error_NoServiceMode = -40,
        Error_SetPump = -41,
        Error_ClosingAlarmsSettingsSave = -42,
        Error_DeathAlarmsSettingsSave = -43,
        Error_OtherAlarmsSettingsSave = -44,
        Error_InvalidLocalPassword = -45,
        Error_AgentsSettingsNotFound = -46,
        Error_AgentsSettingsSave = -47,
        Error_ServiceModeSave = -48,
        Error_ChannelsConfigurationNotFound = -49,
        Error_ChannelsConfigurationSave = -50,
        Error_ClamReplacementSave = -51,
        Error_AutocalibrationSave = -52,
        /// <summary>
        /// Last sequential code, so the next free value is -54.
        /// </summary>
        Error_CloudAndLocalSettingsSave = -53
    }
}
