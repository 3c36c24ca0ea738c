/*
 * Lists the stages of a game resource update: none, checking, zip download, file download,
 * unzipping and finished.
 */
namespace TelreVan
{
    public class DownloadConst
    {
        public enum TelreVanStat {
            None, 	                    // 无
            CheckingUpdate, 	        // 检查更新中
            DownloadingZip,             // 压缩包下载
            Downloading,                // 游戏资源文件下载中
            Unziping,                   // 游戏资源文件解压中
            Finishing,                  // 游戏资源文件下载、解压完毕
        }
    }
}
