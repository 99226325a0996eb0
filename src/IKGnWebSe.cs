/*
 * Declares the COM-visible contract, under a fixed interface GUID, that COM clients use to reach
 * the application server: choosing the server address, logging in, and generic, SQL, server date,
 * program path and connection-test requests.
 */
using System;
using System.Runtime.InteropServices;
using Midas;

namespace KGnWebSeBD
{
    [ComVisible(true)]
    [Guid("C7C61E2D-942D-4037-8EFF-6C5919DDD0E5")]
    public interface IKGnWebSe
    {
        /// <summary>
        /// The implementing class builds the service channel here, and its other members go through
        /// that channel, so this is called before them.
        /// </summary>
        void Set_Appserver(string host, string port);
        /// <summary>
        /// A return of 1 means the login was rejected, and p_txtError carries the reason.
        /// </summary>
        int ProgramLogin(object p_data_in,out object p_data_out ,out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma,  string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
        int ProbarConexion(object pDataIn, out object pDataOut, out string pStError);
    }
}
