namespace FileStorageLib
{
    /// <summary>
    /// Where a stored document lives: the file transfer server, the database whose folder holds it, its path in
    /// that folder and its file name, and the user who asks for it.
    /// </summary>
    public class FileControlData
    {
        public string UserName { get; set; }
        public string UserPassword { get; set; }
        public string ServerName { get; set; }
        public string DbName { get; set; }
        public string SvnPath { get; set; }
        public string FileName { get; set; }
        public string FileId { get; set; }
    }
}
