/*
 * Turns a Nota into HTML through NotaService and then opens it or saves it. Print writes nota_
 * plus NomorBon as an .html file in the temp folder and hands it to the shell, so the default HTML
 * handler opens it. SaveToFile writes the same file name into a given directory and returns the
 * full path. In both cases an existing file of that name is overwritten.
 */
using System.IO;
using System.Diagnostics;
using Lanlanex.WPF.Models;

namespace Lanlanex.WPF.Services
{
    public class NotaPrinter
    {
        private readonly NotaService _notaService;

        public NotaPrinter(NotaService notaService) => _notaService = notaService;

        public void Print(Nota nota)
        {
            var html = _notaService.GenerateHtml(nota);
            var tempFile = Path.Combine(Path.GetTempPath(), $"nota_{nota.NomorBon}.html");
            File.WriteAllText(tempFile, html);
            // UseShellExecute must be true for a document path to open through its associated
            // program instead of being started as an executable.
            Process.Start(new ProcessStartInfo(tempFile) { UseShellExecute = true });
        }

        public string SaveToFile(Nota nota, string directory)
        {
            var html = _notaService.GenerateHtml(nota);
            var filePath = Path.Combine(directory, $"nota_{nota.NomorBon}.html");
            File.WriteAllText(filePath, html);
            return filePath;
        }
    }
}
