/*
 * Handles user accounts and login. Passwords are stored as "pbkdf2$iterations$salt$hash" strings
 * (PBKDF2-SHA256 with a random 16-byte salt and a 32-byte hash). VerifyPassword also accepts an
 * unprefixed lowercase hex SHA-256, and Login rewrites such a password into the PBKDF2 form after
 * a successful check. CurrentUser is static, so all instances see the same signed-in user, and
 * DeleteUser uses it to keep that user from being removed.
 */
using System.Security.Cryptography;
using System.Text;
using Lanlanex.WPF.Data.DAO;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Services.Infrastructure;

namespace Lanlanex.WPF.Services;

public class UserService
{
    private readonly UserDao _userDao;
    private readonly IdGenerator _idGen;
    private readonly DateTimeUtil _dt;

    public UserService(UserDao userDao, IdGenerator idGen, DateTimeUtil dt)
    {
        _userDao = userDao;
        _idGen = idGen;
        _dt = dt;
    }

    /// <summary>
    /// Nothing in this class assigns it; Login only returns the user, so the caller must set it for
    /// DeleteUser's guard to work.
    /// </summary>
    public static Models.User? CurrentUser { get; set; }

    public Models.User? Login(string username, string password)
    {
        var user = _userDao.GetByUsername(username);
        if (user == null) return null;

        if (!VerifyPassword(password, user.Password)) return null;

        // The upgrade step runs only after the password has matched, so the plain password is
        // available to rehash.
        if (!user.Password.StartsWith(Pbkdf2Prefix, StringComparison.Ordinal))
        {
            user.Password = HashPassword(password);
            _userDao.UpdatePassword(user.Id, user.Password);
        }

        return user;
    }

    /// <summary>
    /// Creates an admin account with a fixed default password only when there are no users at all;
    /// when any user exists it does nothing.
    /// </summary>
    public void SeedDefault()
    {
        var existing = _userDao.GetAll();
        if (existing.Count == 0)
        {
            var user = new Models.User
            {
                Id = _idGen.NewId("USR"),
                Username = "admin",
                Password = HashPassword("admin123"),
                Role = "admin",
                CreatedAt = _dt.Now()
            };
            _userDao.Insert(user);
        }
    }

    public List<Models.User> GetAll() => _userDao.GetAll();
    /// <summary>
    /// Loads every user and filters in memory, returning null when the id is absent.
    /// </summary>
    public Models.User? GetById(string id) => _userDao.GetAll().FirstOrDefault(u => u.Id == id);

    public void Create(string username, string password, string role)
    {
        var user = new Models.User
        {
            Id = _idGen.NewId("USR"),
            Username = username,
            Password = HashPassword(password),
            Role = role,
            CreatedAt = _dt.Now()
        };
        _userDao.Insert(user);
    }

    /// <summary>
    /// Leaves the password untouched and silently does nothing for an unknown id.
    /// </summary>
    public void UpdateUser(string id, string username, string role)
    {
        var user = GetById(id);
        if (user == null) return;
        user.Username = username;
        user.Role = role;
        _userDao.Update(user);
    }

    public void UpdatePassword(string id, string newPassword)
    {
        _userDao.UpdatePassword(id, HashPassword(newPassword));
    }

    public void DeleteUser(string id)
    {
        // Deleting the signed-in user is ignored without an error.
        if (CurrentUser?.Id == id) return;
        _userDao.Delete(id);
    }

    private const string Pbkdf2Prefix = "pbkdf2$";
    private const int Pbkdf2Iterations = 100_000;
    private const int SaltSize = 16;
    private const int HashSize = 32;

    public static string HashPassword(string password)
    {
        var salt = RandomNumberGenerator.GetBytes(SaltSize);
        var hash = Rfc2898DeriveBytes.Pbkdf2(
            Encoding.UTF8.GetBytes(password), salt, Pbkdf2Iterations, HashAlgorithmName.SHA256, HashSize);
        return $"{Pbkdf2Prefix}{Pbkdf2Iterations}${Convert.ToBase64String(salt)}${Convert.ToBase64String(hash)}";
    }

    private static bool VerifyPassword(string password, string stored)
    {
        if (string.IsNullOrEmpty(stored)) return false;

        if (stored.StartsWith(Pbkdf2Prefix, StringComparison.Ordinal))
        {
            // Four parts are expected: the prefix, the iteration count, the Base64 salt and the
            // Base64 hash. Base64 contains no '$', so the split is unambiguous.
            var parts = stored.Split('$');
            if (parts.Length != 4 || !int.TryParse(parts[1], out var iterations) || iterations <= 0)
                return false;
            try
            {
                var salt = Convert.FromBase64String(parts[2]);
                var expected = Convert.FromBase64String(parts[3]);
                // The iteration count and hash length come from the stored string, so hashes made
                // with other settings still verify; malformed Base64 returns false.
                var actual = Rfc2898DeriveBytes.Pbkdf2(
                    Encoding.UTF8.GetBytes(password), salt, iterations, HashAlgorithmName.SHA256, expected.Length);
                return CryptographicOperations.FixedTimeEquals(actual, expected);
            }
            catch (FormatException)
            {
                return false;
            }
        }

        // Legacy form. FixedTimeEquals also returns false when the lengths differ.
        var legacy = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(password))).ToLower();
        return CryptographicOperations.FixedTimeEquals(
            Encoding.UTF8.GetBytes(legacy), Encoding.UTF8.GetBytes(stored));
    }
}
