/*
 * Asks the users web service for the global server address of a login while keeping the UI
 * responsive during the wait. It then applies any configured override and rebuilds the web service
 * clients for the resulting address. Progress is shown on the given label, or in a cancellable
 * wait box when no label is passed.
 */
using System;
using CalnoNo.WSPelnoTia;
using System.Windows.Forms;
using VALSAFENControls = DorbeVex.Client.Library.UI.Controls;

namespace CalnoNo.TordeTro
{
    /// <summary>
    /// Работа с глобалками
    /// </summary>
    public sealed class GlobalURL
    {
        /// <summary>
        /// Редирект на глобальную платформу, установка журнала действий оператора. Уточнение доменного имени 
        /// </summary>
        /// <param name="Login"></param>
        /// <param name="infoLabel">Надпись информирования пользователя о текущей операции. Если её нет - ничего страшного</param>
        /// <param name="errorMessage">Сообщение об ошибке, возникшей при поиске адреса</param>
        /// <returns></returns>
        public static string GetGlobalAddress(string Login, System.Windows.Forms.Label infoLabel, out string errorMessage)
        {
            errorMessage = string.Empty;
            System.SysLog.Trace("Getting Global Server address");
            VALSAFENControls.WaitBox wait = null;
            if (infoLabel != null)
            {

                // Invalidate followed by Update repaints the form at once, so the text is visible
                // before the request starts.
                infoLabel.Text = SR.SOSCL_GETTING_IP;
                infoLabel.TopLevelControl.Invalidate();
                infoLabel.TopLevelControl.Update();
            }

            string addr = string.Empty;
            try
            {
                Application.DoEvents();

                //Поиск адреса глобалки
                addr = string.Empty;
                System.SysLog.Trace("Send request for a global address at " + DateTime.Now.ToString());
                wsUsers ws = WS.GetUsers();
                IAsyncResult result = ws.BeginGetUserIp(Login, null, null);
                if(infoLabel == null)
                    wait = VALSAFENControls.WaitBox.ShowBoxWithCancel(SR.SOSCL_GETTING_IP, null, true, result);
                // Waits on the UI thread, pumping messages with DoEvents until the asynchronous
                // call completes.
                while (!result.IsCompleted)
                {
                    Application.DoEvents();
                }
                // A failure in EndGetUserIp is recorded in errorMessage without returning early:
                // addr stays empty and still goes through the override and the service rebuild.
                try
                {
                    addr = ws.EndGetUserIp(result);
                    System.SysLog.Trace("Get global address at " + DateTime.Now.ToString());
                }
                catch (Exception ex)
                {
                    System.SysLog.LogError(ex, "Error executing WS.Users.EndGetUserIp");
                    errorMessage = ex.Message;
                }
                addr = VALSAFENTools.AppSettings.GetServerOverride(addr);
                WS.ReCreateWebServices(addr);
            }
            catch (Exception ex)
            {
                // Failures outside that inner block, such as in the override or the rebuild,
                // return an empty address.
                System.SysLog.LogError(ex, "Cannot get Global Server address");
                errorMessage = ex.Message;
                return string.Empty;
            }
            finally
            {
                if (wait != null)
                    wait.Dispose();
            }
            return addr;
        }
    }
}
