/*
 * Declares two empty records, Aktif and Expired, both deriving from Status.
 */
using Lanlanex.WPF.Models.Enums;

namespace Lanlanex.WPF.Data.Repositories;

public record Aktif : Status;

public record Expired : Status;
