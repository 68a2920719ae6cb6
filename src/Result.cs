/*
 * Outcome of one installer step: success and error flags plus error text.
 */
namespace PosterInstaller
{
    class Result
    {
        public bool Succes { get; set; }
        public bool Error { get; set; }
        public string ErrorMessage { get; set; }
    }
}
