/*
 * Links browser replies to callers that are blocked waiting for them, and answers server events.
 * SendDataToBrowser raises DocumentDataReceived or LoadTextResponseReceived with the payload and
 * wait-handle ID, and the waiting save and load methods filter on that ID. ProcessServerEvent
 * either marks the components as loaded or builds a DocumentLoaded message carrying the current
 * document file name.
 */
using System;

using NorvoZo.DocumentServer.DataSources;
using NorvoZo.Web.Json;
using NorvoZo.Web.Server;
using NorvoZo.Web.Server.Process.Shared;

namespace NorvoZo.Web
{
    partial class WebSocketHandler
    {
        #region Event subscribers (file transfer)
        event EventHandler<FileOperationEventArgs> DocumentDataReceived;
        event EventHandler<FileOperationEventArgs> LoadTextResponseReceived;
        #endregion

        #region Event raisers (file transfer)
        void OnDocumentDataReceived(byte[] data, StreamType streamType, int nWaitHandleID) =>
            DocumentDataReceived?.Invoke(this, new FileOperationEventArgs(data, streamType, nWaitHandleID));

        void OnLoadTextResponseReceived(byte[] data, StreamType streamType, int nWaitHandleID) =>
            LoadTextResponseReceived?.Invoke(this, new FileOperationEventArgs(data, streamType, nWaitHandleID));
        #endregion

        #region Non-public methods (file transfer)
        byte[] ProcessServerEvent(ServerEventType serverEventType)
        {
            switch (serverEventType)
            {
                case ServerEventType.TXComponentsLoaded:
                    AreTXComponentsLoaded = true;
                    break;
                case ServerEventType.DocumentLoaded:
                    return ProcessDocumentLoadedEvent();
            }

            // An empty array tells SendDataToBrowser to write nothing to the socket.
            return new byte[0]; // no error processed
        }

        byte[] ProcessDocumentLoadedEvent()
        {
            var data = new { Data = new { FileName = DocumentFileName } };
            var msg = new DataContainer(ServerCommand.ServerEvent, (int)ServerEventType.DocumentLoaded, data);
            return msg.SerializeToUTF8();
        }
        #endregion
    }
}
