namespace LorneLio.DriverLib
{
    /// <summary>The stages that an update run reports, in the order they come.</summary>
    public enum INSTALL_STAGES
    {
        CONNECT_TO_SERVER,
        DOWNLOADING,
        DOWNLOAD_RETRY,
        DOWNLOAD_COMPLETED,
        DOWNLOAD_FAILED,
        ALREADY_DOWNLOADED,
        BACKUP_STARTED,
        BACKUP_FINISHED,
        CREATING_SYSTEM_RESTORE_POINT,
        CREATED_SYSTEM_RESTORE_POINT,
        FAILED_SYSTEM_RESTORE_POINT,
        INTEGRITY_CHECK_STARTED,
        INTEGRITY_CHECK_FINISHED,
        INSTALLING,
        INSTALL_SUCCESS,
        INSTALL_FAILURE,
        CLEANING,
        FINISHED
    }

    /// <summary>What a history record tells of.</summary>
    public enum OPERATION_TYPE
    {
        BACKUP,
        INSTALL,
        RESTORE
    }
}
