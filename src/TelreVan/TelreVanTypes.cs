/*
 * Declares result codes and unzip stages. Codes 0 to 13 cover link, size, checksum, file, space,
 * timeout and parameter outcomes, while 100 to 107 cover unzip outcomes; 14 to 99 are unassigned,
 * so a code's range alone tells which group it belongs to.
 */
namespace TelreVan
{
    public enum Code
    {
        Success = 0,
        LinkError = 1,
        SizeError = 2,
        MD5Error = 3,
        WriteFileError = 4,
        SpaceNotEnough = 5,
        UnknownError = 6,
        Cancel = 7,
        ReadContentTimeout = 8,
        RedirectError = 9,
        InvalidParams = 10,
        DownloadZipManifsetError = 11,
        TimeOut = 12,
        CreateFolderError = 13,
        UnZipSucess = 100,
        UnZipFail = 101,
        UnZipHanlderError = 102,
        UnZipFileNameError = 103,
        UnZipOpenFileError = 104,
        UnZipFileDataError = 105,
        UnZipFileStreamError = 106,
        UnZipCoreError = 107,
    }

    /// <summary>
    /// Six unzip stages numbered 0 to 5, from UnHandle to Failed.
    /// </summary>
    public enum UnZipStat
    {
        UnHandle = 0,
        Begin = 1,
        OnGoing = 2,
        Stop = 3,
        Finished = 4,
        Failed = 5,
    }
}
