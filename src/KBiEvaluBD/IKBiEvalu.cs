/*
 * COM-visible contract, under a fixed Guid, for the login, query and data operations that KBiEvalu
 * forwards to the remote service.
 */
using System;
using System.Runtime.InteropServices;

namespace KBiEvaluBD
{
    [ComVisible(true)]
    [Guid("C252B392-7481-41A1-9810-FC21FFB4318C")]
    public interface IKBiEvalu
    {    
        /// <summary>
        /// Has to be called first, because it builds the channel that every other member calls
        /// through.
        /// </summary>
        void Set_Appserver(string pStServidor, string pStPuerto);

        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);

        int Generic(object pDataIN, out object pDataOUT);

        DateTime BuscarFechaServidor();

        void ActualizarSalidas(string pStCodProg);

        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);

        int GenerarRMT(object pDataIN);

        void AsignaEmpresa(object pDataIN);

        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
