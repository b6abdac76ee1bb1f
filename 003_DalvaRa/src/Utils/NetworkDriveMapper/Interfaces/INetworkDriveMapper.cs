/*
 * Contract for mapping a WebDAV share to a local drive letter and unmapping it; the three-argument
 * overload also takes the share URL.
 */
using DalvaRa.Utils.NetworkDriveMapper.Common;

namespace DalvaRa.Utils.NetworkDriveMapper.Interfaces
{
    public interface INetworkDriveMapper
    {       
        MapDriveResult MapWebDAVDrive(string CDUserName, string CDPassword);

        void UnMapWebDAVDrive(string mappedDriveLetter);

        void UnMapWebDAVDrive();

        MapDriveResult MapWebDAVDrive(string CDUserName, string CDPassword, string CDWebDAVUrl);
    }
}
