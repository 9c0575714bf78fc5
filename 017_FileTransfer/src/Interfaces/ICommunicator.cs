/*
 * Declares the requests a client can make to the file transfer service: ping, listing a repository
 * path and its recycler, create, rename, delete, permanent delete, restore, upload from a local
 * source path, and download to a destination root. Each request returns its own response command
 * type.
 */
using System;

namespace FileTransfer.Interfaces
{
    /// <summary>
    /// Interface for communicator with file transfer service.
    /// </summary>
    public interface ICommunicator
    {
        PingResponseCommand Ping();

        ListResponseCommand List(string repositoryPath);

        RecyclerListResponseCommand RecyclerList(string repositoryPath);

        RenameResponseCommand Rename(string searchRelativePath, string replaceRelativePath);

        CreateResponseCommand Create(string repositoryName);

        DeleteResponseCommand Delete(string relativePath, string userName);

        DeleteResponseCommand DeleteForever(string relativePath, string userName, DateTime[] deleteTimes);

        RestoreResponseCommand Restore(string relativePath, string userName, DateTime[] deleteTimes);

        PutResponseCommand Put(string relativePath, string sourcePath);

        GetResponseCommand Get(string relativePath, string destinationRootPath, bool withoutRepositoryPath);

        RecyclerGetResponseCommand RecyclerGet(string relativePath, string destinationRootPath, bool withoutRepositoryPath);
    }
}
