/*
 * Two plain data shapes: an ok flag with a message, and a username with a token.
 */
namespace ReportsLibrary
{
    public class ApiResponse
    {
        public bool Ok { get; set; }
        public string Message { get; set; }
    }

    public class UserInfoData
    {
        public string Username { get; set; }
        public string Token { get; set; }
    }
}
