/*
 * Plain account record holding a username, password, role string and creation timestamp.
 */
namespace Lanlanex.WPF.Models;

public class User
{
    public string Id { get; set; } = string.Empty;
    public string Username { get; set; } = string.Empty;
    public string Password { get; set; } = string.Empty;
    public string Role { get; set; } = string.Empty;
    public long CreatedAt { get; set; }
}
