/*
 * Sets product posts in a MySQL database to "draft" or "publish" from their stock quantity and
 * days since last modification, logging every step to a daily text file. Main reads connection and
 * rule settings, checks that a connection opens, and loads all matching rows into parallel arrays.
 * It then computes a status for each row and calls Actualiza_estatus only where that status
 * differs from the stored one. Log is shared by both methods and appends one timestamped line per
 * call.
 */
using System;
using System.Configuration;
using System.Data;
using MySql.Data.MySqlClient;// Para MySql
using System.IO;


namespace Interface_Actualiza_Estatus
{
    class ProductStatusUpdater
    {
        [STAThread]
        static void Main()
        {
            string servidor = ConfigurationManager.AppSettings["ServidorM"].ToString();
            string catalogo = ConfigurationManager.AppSettings["CatalogoM"].ToString();
            string usuario = ConfigurationManager.AppSettings["UsuarioM"].ToString();
            string contrasenia = ConfigurationManager.AppSettings["ContraseniaM"].ToString();
            int puerto = Int32.Parse(ConfigurationManager.AppSettings["PuertoM"].ToString());
            String logDir = ConfigurationManager.AppSettings["logPath"].ToString();
            Log log = new Log(logDir);
            string Lista = ConfigurationManager.AppSettings["Lista"].ToString();
            int Dias= Int32.Parse(ConfigurationManager.AppSettings["Dias"].ToString());

            string Ccon;
            string selectCmd;
            int cont = 0;
            int cont1 = 0;
            // These four arrays are parallel, indexed by cont, and each holds at most 2000 rows; a
            // 2001st row throws inside the read loop, whose catch logs it and ends the run.
            int[] lvpost_id = new int[2000];
            int[] lvstock_quantity1 = new int[2000];
            int[] lvdiferenciadias = new int[2000];
            string[] lvpost_status = new string[2000];
            int post_id, stock_quantity1, diferenciadias;
            string status;



            Ccon = "server=" + servidor + "; uid=" + usuario + ";pwd=" + contrasenia + ";database=" + catalogo + "; port="+puerto;
            log.Add("***********");
            log.Add("Inicio de Proceso Interface_Actualiza_Estatus");
            try
            {
                // The connection is opened and closed here only as a check; a MySqlException is
                // logged and Main returns before any query runs.
                using (MySqlConnection cnn = new MySqlConnection(Ccon))
                {
                    cnn.Open();
                    log.Add("Conexión a MySql");
                }
            }
            catch (MySqlException ex)
            {
                log.Add("Error " + ex.Source + ", Descripción " + ex.Message);
                return;
            }            
            log.Add("Consulta de datos");
            // An empty or blank Lista setting selects every product; otherwise its text is placed
            // inside the SQL IN list as written.
            if (Lista.Trim() == "")
            {
                // diferencia is the whole days between now and post_modified_gmt shifted back six
                // hours.
                selectCmd = "Select e1.*, e2.stock_quantity, e2.stock_status,  datediff( DATE_ADD(current_timestamp, INTERVAL -0 day), DATE_ADD(p.post_modified_gmt, INTERVAL -6 hour)) as diferencia, p.post_status  from vw_estatusproducto2 e1  inner join vw_estatusproducto1 e2 on e1.post_id = e2.post_id  inner join wp_posts p on e2.post_id = p.id; ";
            }
            else
            {
                
                selectCmd = "Select e1.*, e2.stock_quantity, e2.stock_status,  datediff( DATE_ADD(current_timestamp, INTERVAL -0 day), DATE_ADD(p.post_modified_gmt, INTERVAL -6 hour)) as diferencia, p.post_status  from vw_estatusproducto2 e1  inner join vw_estatusproducto1 e2 on e1.post_id = e2.post_id  inner join wp_posts p on e2.post_id = p.id  Where e2.sku in (" + Lista+ ")";
            }
            log.Add(selectCmd);
            log.Add("Obtención de datos en arreglo de variables");
            cont = 0;
            //Guardar datos
            using (MySqlConnection cnn = new MySqlConnection(Ccon))
            {
                cnn.Open();

                using (MySqlCommand myCommand = new MySqlCommand(selectCmd, cnn))
                {
                    using (MySqlDataReader oreader = myCommand.ExecuteReader())
                    {
                        while (oreader.Read())
                        {
                            try
                            {
                                log.Add("-----");
                                // Ordinals 5 and 6 match diferencia and post_status only if
                                // vw_estatusproducto2 contributes exactly three columns through
                                // e1.*.
                                lvpost_id[cont] = oreader.GetInt32(0);
                                log.Add(lvpost_id[cont].ToString());
                                lvstock_quantity1[cont] = oreader.GetInt32(1);
                                log.Add(lvstock_quantity1[cont].ToString());
                                lvdiferenciadias[cont] = oreader.GetInt32(5);
                                log.Add(lvdiferenciadias[cont].ToString());
                                lvpost_status[cont] = oreader.GetString(6);
                                log.Add(lvpost_status[cont]);
                                cont = cont + 1;
                            }
                            catch (Exception ex)
                            {
                                // Any read or cast failure stops the whole run, so rows already
                                // loaded are not processed either.
                                log.Add("Error " + ex.Source + ", Descripción " + ex.Message);
                                return;
                            }
                        }
                    }
                }
            }
            log.Add(cont.ToString() + " registo(s) consultados");
            // status is declared outside the loop and not reset for each row.
            cont1 = 0;
            status = "";
            log.Add("Consulta de producto y diferencia");
            for (int i = 0; i < cont; i++)
            {
                post_id = lvpost_id[i];
                stock_quantity1 = lvstock_quantity1[i];
                diferenciadias = lvdiferenciadias[i];
                log.Add("1.- stock_quantity1 " + stock_quantity1.ToString());
                log.Add("2.- diferenciadias " + diferenciadias.ToString());
                log.Add("3.- Dias " + Dias.ToString());
                // Example with Dias = 30: quantity 0 and 45 days gives draft, quantity 0 and 30
                // days gives publish, and quantity 5 gives publish whatever the days. A negative
                // quantity matches no branch, so status keeps the previous row's value.
                if (stock_quantity1 == 0 && diferenciadias > Dias)
                {
                    status = "draft";
                }
                if (stock_quantity1 > 0)
                {
                    status = "publish";
                }
                if (stock_quantity1 == 0 && diferenciadias <= Dias)
                {
                    status = "publish";
                }

                log.Add(" Estatus calculado " + status);
                // The length check skips rows that come before any status has been assigned.
                // Writes happen only on change, so rows already in the computed state are left
                // untouched.
                if (lvpost_status[i]!= status && status.Length>0)
                {                    
                    Actualiza_estatus(post_id, status, log, Ccon);
                    // cont1 counts calls, not successful updates, since the return value is not
                    // checked.
                    cont1 = cont1 + 1;
                }
            }
            log.Add(cont1.ToString() + " registo(s) actualizados");
            log.Add("Fin de Proceso");


        }
        /// <summary>
        /// Updates one post's status over its own connection and returns 1 on success or 0 when any
        /// exception is caught and logged. Both values are passed as parameters, and post_id is
        /// sent as text. The command logged afterwards shows the placeholders, not the values.
        /// </summary>
        public static int Actualiza_estatus(int post_id, string status, Log log, string cadenaMySql)
        {
            int band = 1;
            // Actualiza Estatus
            string Cmd;
            Cmd = "Update wp_posts " +
                "	set post_status = @status" +
                "	where ID = @post_id;";
            try
            {
                using (MySqlConnection cnn = new MySqlConnection(cadenaMySql))
                {
                    cnn.Open();
                    using (MySqlCommand myCommand = new MySqlCommand(Cmd , cnn))
                    {
                        myCommand.CommandType = CommandType.Text;
                        myCommand.Parameters.AddWithValue("@status", status);
                        myCommand.Parameters.AddWithValue("@post_id", post_id.ToString());
                        myCommand.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                log.Add("Error al actualizar wp_wc_product_meta_lookup " + ex.Message);
                band = 0;
            }
            log.Add(Cmd);
            return band;
        }

    }
    /// <summary>
    /// Appends messages to a file under Path, reopening the file for every message so each line is
    /// written before Add returns.
    /// </summary>
    public class Log
    {
        private readonly String Path;

        public Log(String Path)
        {
            this.Path = Path;
        }

        /// <summary>
        /// Each call makes sure the directory exists, then appends "timestamp - message" with the
        /// current culture's date format.
        /// </summary>
        public void Add(String sLog)
        {
            CreateDirectory();
            string NameFile = GetNameFile();

            string SContenidoLog = "";
            SContenidoLog += DateTime.Now.ToString() + " - " + sLog + Environment.NewLine;

            StreamWriter oStreamWriter = new StreamWriter(Path + "/" + NameFile,true);
            oStreamWriter.Write(SContenidoLog);
            oStreamWriter.Close();
        }

        private string GetNameFile()
        {
            // One file per day; month and day are not zero-padded.
            return "log_ActualizaEstatus_" + DateTime.Now.Year+ "_" + DateTime.Now.Month+ "_" + DateTime.Now.Day +".txt";
        }

        private void CreateDirectory()
        {
            try
            {
                if (!System.IO.Directory.Exists(Path))
                    System.IO.Directory.CreateDirectory(Path);
            }
            catch (DirectoryNotFoundException e)
            {

                // Only DirectoryNotFoundException is rewrapped, as a plain Exception carrying its
                // message; other failures propagate unchanged to the caller of Add.
                throw new Exception(e.Message);
            }

        }

    }

}
