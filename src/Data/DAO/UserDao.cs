/*
 * Stores and loads user accounts in the UserEntity SQLite table. Each method opens a fresh
 * connection from the shared context and disposes it on return, and reads map columns by ordinal
 * into User objects. The password column is written only by Insert and UpdatePassword, because
 * Update leaves it alone, and role is kept as text.
 */
using System.Collections.Generic;
using System.Text;
using Microsoft.Data.Sqlite;
using Lanlanex.WPF.Data.Database;
using Lanlanex.WPF.Models;
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.DAO
{
    public class UserDao
    {
        private readonly LanlanexContext _context;

        public UserDao(LanlanexContext context)
        {
            _context = context;
        }

        public void Insert(User model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"INSERT INTO UserEntity(id, username, password, role, createdAt)
                                VALUES (@id, @username, @password, @role, @createdAt)";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@username", model.Username);
            cmd.Parameters.AddWithValue("@password", model.Password);
            cmd.Parameters.AddWithValue("@role", model.Role);
            cmd.Parameters.AddWithValue("@createdAt", model.CreatedAt);
            cmd.ExecuteNonQuery();
        }

        public User? GetByUsername(string username)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, username, password, role, createdAt FROM UserEntity
                                WHERE username=@username";
            cmd.Parameters.AddWithValue("@username", username);
            using var reader = cmd.ExecuteReader();
            // Only the first row read is used; no matching username yields null rather than an
            // exception.
            if (!reader.Read()) return null;
            return new User
            {
                Id = reader.GetString(0),
                Username = reader.GetString(1),
                Password = reader.GetString(2),
                Role = reader.GetString(3),
                CreatedAt = reader.GetInt64(4)
            };
        }

        /// <summary>
        /// Every returned User carries the stored password value, as GetByUsername does.
        /// </summary>
        public List<User> GetAll()
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"SELECT id, username, password, role, createdAt FROM UserEntity ORDER BY username";
            using var reader = cmd.ExecuteReader();
            var list = new List<User>();
            while (reader.Read())
                list.Add(new User
                {
                    Id = reader.GetString(0),
                    Username = reader.GetString(1),
                    Password = reader.GetString(2),
                    Role = reader.GetString(3),
                    CreatedAt = reader.GetInt64(4)
                });
            return list;
        }

        /// <summary>
        /// Matches by id and rewrites username, role and createdAt only; a changed Password on the
        /// model is not saved here, which is what UpdatePassword is for.
        /// </summary>
        public void Update(User model)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"UPDATE UserEntity SET username=@username, role=@role, createdAt=@createdAt
                                WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", model.Id);
            cmd.Parameters.AddWithValue("@username", model.Username);
            cmd.Parameters.AddWithValue("@role", model.Role);
            cmd.Parameters.AddWithValue("@createdAt", model.CreatedAt);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// The value is written exactly as given, so any hashing must be done by the caller before
        /// this call.
        /// </summary>
        public void UpdatePassword(string id, string passwordHash)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"UPDATE UserEntity SET password=@password WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            cmd.Parameters.AddWithValue("@password", passwordHash);
            cmd.ExecuteNonQuery();
        }

        /// <summary>
        /// An id with no matching row deletes nothing and raises no error.
        /// </summary>
        public void Delete(string id)
        {
            using var conn = _context.CreateConnection();
            using var cmd = conn.CreateCommand();
            cmd.CommandText = @"DELETE FROM UserEntity WHERE id=@id";
            cmd.Parameters.AddWithValue("@id", id);
            cmd.ExecuteNonQuery();
        }
    }
}
