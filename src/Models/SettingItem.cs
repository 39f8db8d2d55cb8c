/*
 * Stores one string key-value setting with a numeric update timestamp.
 */
namespace Lanlanex.WPF.Models
{
    public class SettingItem
    {
        public string Key { get; set; } = string.Empty;
        public string Value { get; set; } = string.Empty;
        public long UpdatedAt { get; set; }
    }
}
