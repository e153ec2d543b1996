/*
 * Login and user states: startup, lost connection, logout, login outcomes, input validation
 * results, an async call in progress, profile fetch, bike regeneration steps and token refresh.
 */
namespace Lorneren.ReviewTool.Model.Enums
{
    public enum LoginState
    {
        /// <summary>
        /// Members are numbered from zero in declaration order, so inserting or reordering one
        /// changes the integer value of every later member.
        /// </summary>
        INIT,
        NO_INTERNET_CONNECTION,
        LOGOUT,
        LOGIN_SUCCESSFUL,
        LOGIN_SUCCESSFUL_LOGGED_OUT,
        LOGIN_BAD_COMBINATION_EMAIL_PASSWORD,
        LOGIN_UNSUCCESSFUL,
        LOGIN_TIMEOUT,
        LOGIN_ALREADY_LOGGED_IN,
        LOGIN_VALIDATION_EMPTY_EMAIL_PASSWORD,
        LOGIN_VALIDATION_EMPTY_EMAIL,
        LOGIN_VALIDATION_EMPTY_PASSWORD,
        LOGIN_VALIDATION_INVALID_EMAIL,
        LOGIN_VALIDATION_INVALID_PASSWORD,
        LOGIN_VALIDATION_INVALID_EMAIL_EMPTY_PASSWORD,
        LOGIN_SUCCESSFUL_VALIDATION,
        LOGIN_ASYNC_CALL_IN_PROGRESS,
        USER_PROFILE_FETCHED,
        USER_REGENERATE_START_ALL_BIKES,
        USER_REGENERATE_NEXT_BIKE,
        USER_REGENERATE_END_ALL_BIKES,
        ACCESS_TOKEN_REFRESH
    }
}
