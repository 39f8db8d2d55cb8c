/*
 * Status is an abstract record base; Trial derives from it with an integer SisaHari.
 */
namespace Lanlanex.WPF.Data.Repositories
{
    public abstract record Status;
    public record Trial(int SisaHari) : Status;

}
