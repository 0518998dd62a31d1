/*
 * Decides whether the program is licensed by reading an encrypted key from a MySQL table,
 * decrypting it, and checking that the serial embedded in the key matches the serial read from at
 * least one configured drive. The main method first splits the key into fields and stores them
 * back in the license table. It then sorts the inverter configuration rows into Simotion, S7 and
 * USS groups. For each non-empty group it calls the matching device check; those checks connect
 * over OPC UA, Sharp7 or the USS client and compare through the shared serial comparer. If no
 * device matches, a permanent key falls back to a stored-date grace period; a temporary key is
 * also capped by elapsed calendar days and by a counter read from the drive. The method keeps
 * looping until the result is positive.
 */
using Dec;
using InverterEdgeV32netcore;
using static InverterEdgeV32netcore.SimotionOPCUA;
using OpcUaHelper;
using Opc.Ua;
using Sharp7;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;

#nullable enable
namespace InverterEdgeNetCore
{
  public class CheckLisence
  {
    /// <summary>
    /// Grace period in days. When a permanent key is found but no device matches, the check still
    /// passes while the days since the date stored in the life-day table stay below this value.
    /// </summary>
    public static int vailday = 10;
    /// <summary>
    /// Shared instance whose DesDecrypt turns the stored key text into the plain license string
    /// parsed in CheckLicenseOK.
    /// </summary>
    private static Enc enc = new Enc();

    /// <summary>
    /// Blocks until the license is accepted: each pass re-reads the key and the config, and a pass
    /// that ends with LicesenceOK false starts over at once. Any exception in a pass is logged and
    /// retried. It returns the flags from the successful pass, so LicesenceOK is always true on
    /// return.
    /// </summary>
    public static CheckLisence.Licesences CheckLicenseOK(string Logpath)
    {
      CheckLisence.Licesences licesences = new CheckLisence.Licesences();
      int readCount = 0;
      string serialFromKey = "";
      int keyDays = 0;
      string licenseTable = "licensekey";
      string sqlname = "inverterconfig";
      string lifeDayTable = "licensekeyculifeday";
      while (!licesences.LicesenceOK)
      {
        ++readCount;
        // Only the first pass writes this log line, so repeated retries do not flood the log.
        if (readCount < 2)
          MethodLibrary.WriteLog(Logpath, "开始读取授权");
        try
        {
          // The key is taken from column 1 of the first row of the license table; an empty table
          // logs and retries.
          DataTable dataTable = MySQL.ReadDataFromSQL(Prgram.SQLname, licenseTable);
          if (dataTable.Rows.Count != 0)
          {
            string cipherText = dataTable.Rows[0][1].ToString();
            string licenseText = CheckLisence.enc.DesDecrypt(cipherText);
            // Fixed layout of the decrypted text: characters 0-3 form a header, 4-9 an expiry as
            // yymmdd, 10-12 a three-digit day count, and everything from 13 on the serial. For
            // example, a day field of "090" gives keyDays 90.
            serialFromKey = licenseText.Substring(13);
            keyDays = Convert.ToInt32(licenseText.Substring(10, 3));
            string expireDate = "20" + licenseText.Substring(4, 2) + "-" + licenseText.Substring(6, 2) + "-" + licenseText.Substring(8, 2);
            string header = licenseText.Substring(0, 4);
            // Header characters are read from its end: the last is the CU code, the one before it
            // the license type, and the one before that the key type.
            string cuNumber = header.Substring(header.Length - 1, 1);
            string licenseType = header[header.Length - 2].ToString();
            string keyType = header[header.Length - 3].ToString();
            // "A" maps to 10 and "B" to 20; any other code also falls back to 10.
            switch (cuNumber)
            {
              case "A":
                cuNumber = "10";
                break;
              case "B":
                cuNumber = "20";
                break;
              default:
                cuNumber = "10";
                break;
            }
            // Only "0" and "1" are translated; any other character is stored unchanged.
            switch (licenseType)
            {
              case "0":
                licenseType = "CU";
                break;
              case "1":
                licenseType = "axis";
                break;
            }
            // The decoded fields are written to row "1" of the license table before any device is
            // checked, so they are updated even when the check later fails.
            MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "CUnumber", "1", cuNumber);
            MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "licensetype", "1", licenseType);
            MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "keytype", "1", keyType);
            // Round-tripping through a date-only string gives today at midnight, so day
            // differences count whole calendar days.
            DateTime today = Convert.ToDateTime(DateTime.Now.ToString("yyyy-MM-dd"));
            // Permanent needs both an expiry more than 300 days away and a day field above 300.
            // Temporary needs a day field from 1 to 299. A day field of exactly 300, or above 300
            // with a near expiry, sets neither flag.
            if (Convert.ToInt32((Convert.ToDateTime(expireDate) - today).TotalDays) > 300 && keyDays > 300)
            {
              MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "lifedays", "1", "999");
              licesences.PermanentLicesence = true;
              licesences.TempLicesence = false;
              MethodLibrary.WriteLog(Logpath, "永久授权");
            }
            if (keyDays > 0 && keyDays < 300)
            {
              MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "lifedays", "1", keyDays.ToString());
              licesences.PermanentLicesence = false;
              licesences.TempLicesence = true;
              MethodLibrary.WriteLog(Logpath, "临时授权");
            }
            DataTable configTable = MySQL.ReadDataFromSQL(Prgram.SQLname, sqlname);
            CheckLisence.ResultFromDevice s7Result = new CheckLisence.ResultFromDevice();
            CheckLisence.ResultFromDevice opcResult = new CheckLisence.ResultFromDevice();
            CheckLisence.ResultFromDevice ussResult = new CheckLisence.ResultFromDevice();
            DataTable simotionTable = configTable.Clone();
            DataTable ussTable = configTable.Clone();
            DataTable s7Table = configTable.Clone();
            // Column 1 holds the inverter type and column 2 the address. An address containing ':'
            // is treated as host:port (USS); an address without one is treated as S7. These tables
            // only decide which checks run, because each check is given the whole configTable and
            // filters it again itself.
            for (int i = 0; i < configTable.Rows.Count; ++i)
            {
              if (configTable.Rows[i][1].ToString() == "Simotion" || configTable.Rows[i][1].ToString() == "simotion")
                simotionTable.ImportRow(configTable.Rows[i]);
              if (configTable.Rows[i][1].ToString() != "Simotion" && configTable.Rows[i][2].ToString().Contains(":"))
                ussTable.ImportRow(configTable.Rows[i]);
              if (!configTable.Rows[i][2].ToString().Contains(":"))
                s7Table.ImportRow(configTable.Rows[i]);
            }
            if (configTable.Rows.Count > 0)
            {
              if (simotionTable.Rows.Count > 0)
                opcResult = CheckLisence.ChencklincenseByOPCUA(configTable, serialFromKey);
              if (s7Table.Rows.Count > 0)
                s7Result = CheckLisence.ChencklincenseByS7(configTable, serialFromKey);
              if (ussTable.Rows.Count > 0)
                ussResult = CheckLisence.ChencklincenseByUSS(configTable, serialFromKey);
              // A serial match on any one transport is enough, and the table's isvalidate field is
              // set to 1.
              if (opcResult.lisenceok || s7Result.lisenceok || ussResult.lisenceok)
              {
                licesences.LicesenceOK = true;
                MethodLibrary.WriteLog(Logpath, "SN正确");
                MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "isvalidate", "1", "1");
              }
              else if (licesences.PermanentLicesence)
              {
                DataTable dayTable = MySQL.ReadDataFromSQL(Prgram.SQLname, lifeDayTable);
                System.Collections.ArrayList dataValue = new System.Collections.ArrayList();
                if (dayTable.Rows.Count > 0)
                {
                  string s = dayTable.Rows[0][3].ToString();
                  DateTime result;
                  // An unparsable stored date leaves LicesenceOK false, so the loop retries.
                  if (DateTime.TryParse(s, out result))
                  {
                    int elapsedDays = Convert.ToInt32((today - Convert.ToDateTime(s)).TotalDays);
                    if (CheckLisence.vailday > elapsedDays)
                    {
                      licesences.LicesenceOK = true;
                    }
                    else
                    {
                      licesences.LicesenceOK = false;
                      MethodLibrary.WriteLog(Logpath, "设备超过允许天数");
                    }
                  }
                }
                else
                {
                  // With no life-day row yet, one is created with two "0" fields and today's date.
                  // That date starts the grace period, and this first pass is accepted.
                  for (int i = 0; i < 2; ++i)
                    dataValue.Add("0");
                  dataValue.Add(DateTime.Now.ToString("yyyy-MM-dd"));
                  MySQL.WriteInverterDataToMysql(Prgram.SQLname, lifeDayTable, dataValue);
                  licesences.LicesenceOK = true;
                }
                MethodLibrary.WriteLog(Logpath, "授权设备未在线");
              }
              else
              {
                licesences.LicesenceOK = false;
                MethodLibrary.WriteLog(Logpath, "授权不正确s7" + s7Result.lisenceok.ToString() + "opc" + opcResult.lisenceok.ToString() + "uss" + ussResult.lisenceok.ToString());
              }
            }
            else
              MethodLibrary.WriteLog(Logpath, "没有配置文件无法检测授权");
            // A temporary key is further limited after a successful match by two counts: calendar
            // days since the stored start date, and the growth of the counter read from the drive
            // since then.
            if (licesences.TempLicesence && licesences.LicesenceOK)
            {
              System.Collections.ArrayList dataValue = new System.Collections.ArrayList();
              DataTable dayTable = MySQL.ReadDataFromSQL(Prgram.SQLname, lifeDayTable);
              string cuDays = "";
              string storedDate = "";
              string todayText = DateTime.Now.ToString("yyyy-MM-dd");
              bool cuDaysRead = false;
              int storedCuDays;
              // When both S7 and OPC UA matched, the OPC UA counter is the one used, because it is
              // assigned last.
              if (s7Result.lisenceok)
              {
                cuDays = s7Result.CUdays.ToString();
                cuDaysRead = true;
              }
              if (opcResult.lisenceok)
              {
                cuDays = opcResult.CUdays.ToString();
                cuDaysRead = true;
              }
              // The row's column 2 holds the counter value and column 3 the date saved on the
              // first run. Both limits are taken from keyDays and the smaller one is kept.
              // Example: keyDays 90, stored 20 days ago, counter rising from 100 to 130 gives
              // min(90-20, 90-30) = 60, which is written as lifedays.
              if (dayTable.Rows.Count > 0)
              {
                storedCuDays = Convert.ToInt32(dayTable.Rows[0][2]);
                storedDate = dayTable.Rows[0][3].ToString();
                DateTime result;
                if (DateTime.TryParse(storedDate, out result))
                {
                  int totalDays = Convert.ToInt32((today - Convert.ToDateTime(storedDate)).TotalDays);
                  int daysByDate = keyDays - totalDays;
                  int usedCuDays = Convert.ToInt32(cuDays) - storedCuDays;
                  int daysByCu = keyDays - usedCuDays;
                  int remainingDays = Math.Min(daysByDate, daysByCu);
                  // Zero remaining days still passes; only a negative result clears LicesenceOK
                  // and sets isvalidate to 0.
                  if (remainingDays >= 0)
                  {
                    MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "lifedays", "1", remainingDays.ToString());
                  }
                  else
                  {
                    MethodLibrary.WriteLog(Logpath, "授权到期" + usedCuDays.ToString() + "," + keyDays.ToString() + "," + daysByDate.ToString() + "," + cuDays + "," + storedCuDays.ToString());
                    licesences.LicesenceOK = false;
                    MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "isvalidate", "1", "0");
                  }
                }
                else
                {
                  MethodLibrary.WriteLog(Logpath, "时间不正确");
                  licesences.LicesenceOK = false;
                  MySQL.UpdateLifeDays(Prgram.SQLname, licenseTable, "isvalidate", "1", "0");
                }
              }
              else
              {
                // First run for a temporary key: the name, the current counter and today's date
                // are saved as the baseline for later passes. The row is written only if a counter
                // was actually taken from an S7 or OPC UA match.
                dataValue.Add("CUlifedays");
                dataValue.Add(cuDays);
                dataValue.Add(todayText);
                DateTime result;
                if (DateTime.TryParse(todayText, out result))
                {
                  if (cuDaysRead)
                    MySQL.WriteInverterDataToMysql(Prgram.SQLname, lifeDayTable, dataValue);
                  else
                    MethodLibrary.WriteLog(Logpath, "CU的天数不正确");
                }
                else
                  MethodLibrary.WriteLog(Logpath, "时间格式不正确" + todayText + result.ToString());
              }
            }
          }
          else
            MethodLibrary.WriteLog(Logpath, "无授权");
        }
        catch (Exception ex)
        {
          MethodLibrary.WriteLog(Logpath, "读取授权有误" + ex?.ToString());
        }
      }
      return licesences;
    }

    /// <summary>
    /// Tries every configuration row whose type is not exactly "Simotion", in order, over S7. It
    /// stops at the first drive whose serial matches the key. CUdays holds the counter from the
    /// last drive that returned it, or 0 if none did.
    /// </summary>
    private static CheckLisence.ResultFromDevice ChencklincenseByS7(
      DataTable dt,
      string SNFromCU)
    {
      CheckLisence.ResultFromDevice resultFromDevice = new CheckLisence.ResultFromDevice();
      try
      {
        resultFromDevice.CUdays = 0;
        DataTable dataTable = dt.Clone();
        for (int index = 0; index < dt.Rows.Count; ++index)
        {
          if (dt.Rows[index][1].ToString() != "Simotion")
          {
            dataTable.ImportRow(dt.Rows[index]);
          }
        }
        if (dataTable.Rows.Count > 0)
        {
          for (int row = 0; row < dataTable.Rows.Count; ++row)
          {
            MethodLibrary.S7Struct s7Struct = new MethodLibrary.S7Struct();
            s7Struct.client = new S7Client();
            s7Struct.s7multivar = new S7MultiVar(s7Struct.client);
            // The first read covers 18 u16 values of parameter 7758 at indices 0-17. The counter
            // is parameter 2114 at index 1, read as u32. If the first read fails, an alternate
            // read covers parameter 7843 at indices 19 down to 2, in that order.
            MethodLibrary.ParameterStruct[] snParameters = new MethodLibrary.ParameterStruct[18];
            for (int i = 0; i < 18; ++i)
            {
              snParameters[i].InverterNo = 1;
              snParameters[i].ParameterIndex = i;
              snParameters[i].ParameterNo = "7758";
              snParameters[i].ParameterDataType = "u16";
            }
            MethodLibrary.ReadWriteResult snResult = new MethodLibrary.ReadWriteResult();

            MethodLibrary.ParameterStruct[] cuDaysParameters = new MethodLibrary.ParameterStruct[1];
            cuDaysParameters[0].InverterNo = 1;
            cuDaysParameters[0].ParameterIndex = 1;
            cuDaysParameters[0].ParameterNo = "2114";
            cuDaysParameters[0].ParameterDataType = "u32";
            MethodLibrary.ReadWriteResult cuDaysResult = new MethodLibrary.ReadWriteResult();
            MethodLibrary.ParameterStruct[] snParametersAlt = new MethodLibrary.ParameterStruct[18];
            for (int i = 0; i < 18; ++i)
            {
              snParametersAlt[i].InverterNo = 1;
              snParametersAlt[i].ParameterIndex = 19 - i;
              snParametersAlt[i].ParameterNo = "7843";
              snParametersAlt[i].ParameterDataType = "u16";
            }
            try
            {
              // Connects to the address in column 2 with rack 0 and slot 0.
              s7Struct.client.ConnectTo(dataTable.Rows[row][2].ToString().Trim(), 0, 0);
              if (s7Struct.client.Connected)
              {
                snResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(s7Struct, snParameters);
                cuDaysResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(s7Struct, cuDaysParameters);
                if (!snResult.success)
                  snResult = MethodLibrary.ReadInverterParameterwithIndexbyS7(s7Struct, snParametersAlt);
                resultFromDevice.SNFromDevice = new string[18];
                resultFromDevice.SNFromDevice = snResult.Readresult;
                // The comparison runs on whichever serial read ran last, even when that read
                // failed. A malformed result throws inside the comparer and is caught by the
                // handler below, so that row counts as no match.
                bool flag = CheckLisence.CheckLisenceOK(SNFromCU, resultFromDevice.SNFromDevice);
                if (cuDaysResult.success)
                  resultFromDevice.CUdays = Convert.ToInt32(cuDaysResult.Readresult[0]);
                if (flag)
                {
                  resultFromDevice.lisenceok = true;
                  s7Struct.client.Disconnect();
                  // Leaving the loop here still runs the finally block, so the client is
                  // disconnected.
                  break;
                }
                MethodLibrary.WriteLog(MySQL.Logpath, SNFromCU + resultFromDevice.SNFromDevice?.ToString());
              }
              else
                MethodLibrary.WriteLog(MySQL.Logpath, "无法连接到CU" + dataTable.Rows[row][2].ToString().Trim());
            }
            catch (Exception ex)
            {
              s7Struct.client.Disconnect();
              MethodLibrary.WriteLog(MySQL.Logpath, "获取授权读取参数错误" + ex?.ToString());
            }
            finally
            {
              // The finally block disconnects every client whether the row matched, missed or
              // threw.
              s7Struct.client.Disconnect();
            }
          }
        }
        else
          MethodLibrary.WriteLog(MySQL.Logpath, "没有S7配置文件");
      }
      catch (Exception ex)
      {
        MethodLibrary.WriteLog(MySQL.Logpath, "读取授权报错" + resultFromDevice.SNFromDevice?.ToString() + ex.Message);
      }
      return resultFromDevice;
    }

    /// <summary>
    /// Handles rows whose type is exactly "Simotion", with column 2 holding "host:value" and column
    /// 3 the CU name. It connects to the OPC UA endpoint on port 4840 of that host and stops at the
    /// first row whose serial matches.
    /// </summary>
    private static CheckLisence.ResultFromDevice ChencklincenseByOPCUA(
      DataTable dt,
      string SNFromCU)
    {
      CheckLisence.ResultFromDevice resultFromDevice = new CheckLisence.ResultFromDevice();
      DataTable dataTable = dt.Clone();
      for (int index = 0; index < dt.Rows.Count; ++index)
      {
        if (dt.Rows[index][1].ToString() == "Simotion")
          dataTable.ImportRow(dt.Rows[index]);
      }
      if (dataTable.Rows.Count > 0)
      {
        for (int row = 0; row < dataTable.Rows.Count; ++row)
        {
          Prgram.SimotionThreadStruct simotionThreadStruct = new Prgram.SimotionThreadStruct();
          string[] addressParts = dataTable.Rows[row][2].ToString().Split(":");
          string host = addressParts[0];
          simotionThreadStruct.OPCAddress = "opc.tcp://" + host + ":4840";
          simotionThreadStruct.DiagAddress = addressParts[1];
          simotionThreadStruct.CUName = dataTable.Rows[row][3].ToString();
          simotionThreadStruct.opcUaClient = new OpcUaClient();
          try
          {
            simotionThreadStruct.opcUaClient.ConnectServer(simotionThreadStruct.OPCAddress).Wait();
            if (simotionThreadStruct.opcUaClient.Connected)
            {
              // Browses "drv/" in namespace 2 and keeps the first reference whose text contains
              // "SINAMICS_I" as the node path prefix. If none is found, UAaddress stays unset and
              // the node ids are built without it.
              ReferenceDescription[] references = simotionThreadStruct.opcUaClient.BrowseNodeReference("ns=2;s=drv/");
              for (int i = 0; i < references.Count<ReferenceDescription>(); ++i)
              {
                if (references[i].ToString().Contains("SINAMICS_I"))
                {
                  simotionThreadStruct.UAaddress = references[i].ToString();
                  break;
                }
              }
              List<NodeId> snNodeIds = new List<NodeId>();
              // Twenty elements of parameter 7758 are read, but the comparer uses only the first
              // 18.
              for (int n = 0; n < 20; ++n)
              {
                string nodeId = "ns=2;s=" + simotionThreadStruct.UAaddress + simotionThreadStruct.CUName + ".Params.7758[" + n.ToString() + "]";
                snNodeIds.Add((NodeId) nodeId);
              }
              string[] serialValues = simotionThreadStruct.opcUaClient.ReadNodes(snNodeIds.ToArray()).Select(dv => dv.Value.ToString()).ToArray();
              bool flag = CheckLisence.CheckLisenceOK(SNFromCU, serialValues);
              List<NodeId> cuDaysNodeIds = new List<NodeId>();
              // The counter node is element 1 of parameter 2114 under the same prefix, which
              // matches the index the S7 path uses.
              string cuDaysNode = "ns=2;s=" + simotionThreadStruct.UAaddress + simotionThreadStruct.CUName + ".Params.2114[1]";
              cuDaysNodeIds.Add((NodeId) cuDaysNode);
              List<DataValue> cuDaysValues = simotionThreadStruct.opcUaClient.ReadNodes(cuDaysNodeIds.ToArray());
              if (cuDaysValues != null)
                resultFromDevice.CUdays = Convert.ToInt32(cuDaysValues[0].ToString());
              if (flag)
              {
                resultFromDevice.lisenceok = true;
                simotionThreadStruct.opcUaClient.Disconnect();
                break;
              }
            }
            else
              MethodLibrary.WriteLog(MySQL.Logpath, "读取SN OPC没有连接成功");
          }
          catch (Exception ex)
          {
            MethodLibrary.WriteLog(MySQL.Logpath, "读取SN opc报错" + ex?.ToString());
            simotionThreadStruct.opcUaClient.Disconnect();
          }
          finally
          {
            simotionThreadStruct.opcUaClient.Disconnect();
          }
        }
      }
      else
        MethodLibrary.WriteLog(MySQL.Logpath, "没有Simotion配置文件");
      return resultFromDevice;
    }

    /// <summary>
    /// Handles rows whose type is not "Simotion" and whose address is "host:port". It opens a USS
    /// client for each row and compares the serial values that client returns, stopping at the
    /// first match.
    /// </summary>
    private static CheckLisence.ResultFromDevice ChencklincenseByUSS(
      DataTable dt,
      string SNFromCU)
    {
      CheckLisence.ResultFromDevice resultFromDevice = new CheckLisence.ResultFromDevice();
      DataTable dataTable = dt.Clone();
      for (int index = 0; index < dt.Rows.Count; ++index)
      {
        if (dt.Rows[index][1].ToString() != "Simotion" && dt.Rows[index][2].ToString().Contains(":"))
          dataTable.ImportRow(dt.Rows[index]);
      }
      if (dataTable.Rows.Count > 0)
      {
        for (int row = 0; row < dataTable.Rows.Count; ++row)
        {
          USSClientStruct ussClientStruct = new USSClientStruct();
          string[] addressParts = dataTable.Rows[row][2].ToString().Split(":");
          ussClientStruct.HostIP = addressParts[0];
          ussClientStruct.HostPort = addressParts[1];
          ussClientStruct.InverterType = dataTable.Rows[row][1].ToString();
          try
          {
            ussClientStruct.USSpro = new PNUSS(ussClientStruct.InverterType, ussClientStruct.HostIP, ussClientStruct.HostPort);
            bool flag = CheckLisence.CheckLisenceOK(SNFromCU, ussClientStruct.USSpro.SerialNo(ussClientStruct.InverterType));
            // The USS path reads no counter from the drive; it sets this fixed value instead.
            resultFromDevice.CUdays = 123;
            if (flag)
            {
              resultFromDevice.lisenceok = true;
              ussClientStruct.USSpro.DisconnectDevice();
              break;
            }
          }
          catch (Exception ex)
          {
            MethodLibrary.WriteLog(MySQL.Logpath, "读取SN uss报错" + ex?.ToString());
            ussClientStruct.USSpro.DisconnectDevice();
          }
          finally
          {
            ussClientStruct.USSpro.DisconnectDevice();
          }
        }
      }
      else
        MethodLibrary.WriteLog(MySQL.Logpath, "没有Simotion配置文件");
      return resultFromDevice;
    }

    /// <summary>
    /// Builds the device serial from exactly the first 18 entries. Each entry is parsed as a 16-bit
    /// number and cast to a character. NUL characters are then removed and the result is compared
    /// to the key's serial with exact, case-sensitive equality. For example, "65","66" followed by
    /// sixteen "0" entries gives "AB". Fewer than 18 entries or a non-numeric entry throws, and the
    /// exception reaches the caller's catch block.
    /// </summary>
    private static bool CheckLisenceOK(string SNFromKEY, string[] SNFromDevice)
    {
      bool flag = false;
      string? serial = null;
      for (int index = 0; index < 18; ++index)
        serial += ((char) Convert.ToInt16(SNFromDevice[index])).ToString();
      string trimmed = serial.Replace("\0", "");
      if (SNFromKEY == trimmed)
        flag = true;
      else
        MethodLibrary.WriteLog(MySQL.Logpath, "授权有问题" + SNFromKEY + "," + trimmed);
      return flag;
    }

    /// <summary>
    /// Result of CheckLicenseOK. All three flags default to false; at most one of TempLicesence and
    /// PermanentLicesence is set, and a key outside both ranges leaves both false.
    /// </summary>
    public struct Licesences
    {
      public bool TempLicesence;
      public bool PermanentLicesence;
      public bool LicesenceOK;
    }

    /// <summary>
    /// Per-transport result: whether any drive matched, the counter used for temporary keys, and
    /// the last serial values read.
    /// </summary>
    private struct ResultFromDevice
    {
      public bool lisenceok;
      public int CUdays;
      public string[] SNFromDevice;
    }
  }
}
