-- inverterconfig: drive configuration; read by position 0-17, id last (UpdateFlag reset WHERE id=id)
CREATE TABLE IF NOT EXISTS `inverterconfig` (
  `device` VARCHAR(255),
  `type` VARCHAR(255),
  `address` VARCHAR(255),
  `cu` VARCHAR(255),
  `drive1` VARCHAR(255),
  `drive2` VARCHAR(255),
  `drive3` VARCHAR(255),
  `drive4` VARCHAR(255),
  `drive5` VARCHAR(255),
  `drive6` VARCHAR(255),
  `drive7` VARCHAR(255),
  `remark` VARCHAR(255),
  `trace1` VARCHAR(255),
  `trace2` VARCHAR(255),
  `trace2sampling` VARCHAR(255),
  `UpdateFlag` VARCHAR(255),
  `traceon` VARCHAR(255),
  `collect` VARCHAR(255),
  `id` INT AUTO_INCREMENT,
  PRIMARY KEY (`id`)
) DEFAULT CHARSET=utf8mb4;

-- realdata: base of realdata yyyy_MM: drive rows (S7/OPC/USS), 28 values
CREATE TABLE IF NOT EXISTS `realdata` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` TEXT,
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255),
  `c14` VARCHAR(255),
  `c15` VARCHAR(255),
  `c16` VARCHAR(255),
  `c17` VARCHAR(255),
  `c18` VARCHAR(255),
  `c19` VARCHAR(255),
  `c20` VARCHAR(255),
  `c21` VARCHAR(255),
  `c22` VARCHAR(255),
  `c23` VARCHAR(255),
  `c24` VARCHAR(255),
  `c25` VARCHAR(255),
  `c26` VARCHAR(255),
  `c27` VARCHAR(255),
  `c28` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- realdata_cu: base of realdata_cu yyyy_MM: CU rows, 8 values
CREATE TABLE IF NOT EXISTS `realdata_cu` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- realdata_blm: base of realdata_blm yyyy_MM: BLM rows, 10 values
CREATE TABLE IF NOT EXISTS `realdata_blm` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` TEXT,
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- realdata_slm: base of realdata_slm yyyy_MM: SLM rows, 16 values
CREATE TABLE IF NOT EXISTS `realdata_slm` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` TEXT,
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255),
  `c14` VARCHAR(255),
  `c15` VARCHAR(255),
  `c16` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- realdata_alm: base of realdata_alm yyyy_MM: ALM rows, 18 values
CREATE TABLE IF NOT EXISTS `realdata_alm` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` TEXT,
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255),
  `c14` VARCHAR(255),
  `c15` VARCHAR(255),
  `c16` VARCHAR(255),
  `c17` VARCHAR(255),
  `c18` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- eventrecord: base of eventrecord yyyy_MM: drive state events, 10 values
CREATE TABLE IF NOT EXISTS `eventrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- inverterfaultrecord: base of inverterfaultrecord yyyy_MM: trace 1 of drives, 12 values
CREATE TABLE IF NOT EXISTS `inverterfaultrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- infeedfaultrecord: base of infeedfaultrecord yyyy_MM: trace 1 of infeeds, 12 values
CREATE TABLE IF NOT EXISTS `infeedfaultrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- userdefined: base of userdefined yyyy_MM: user-defined parameters, 20 values
CREATE TABLE IF NOT EXISTS `userdefined` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255),
  `c14` VARCHAR(255),
  `c15` VARCHAR(255),
  `c16` VARCHAR(255),
  `c17` VARCHAR(255),
  `c18` VARCHAR(255),
  `c19` VARCHAR(255),
  `c20` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- currentrecord: trace 2 samples, 8 values
CREATE TABLE IF NOT EXISTS `currentrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- faultrecord: fault and alarm history, 12 values
CREATE TABLE IF NOT EXISTS `faultrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- inforecord: last fault per drive, 13 values
CREATE TABLE IF NOT EXISTS `inforecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `时间` VARCHAR(255),
  `c4` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- assetrecord: asset inventory, 19 values
CREATE TABLE IF NOT EXISTS `assetrecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `IP地址` VARCHAR(255),
  `分组名称` VARCHAR(255),
  `变种` VARCHAR(255),
  `矢量类型` VARCHAR(255),
  `型号` VARCHAR(255),
  `固件版本` VARCHAR(255),
  `固件日期` VARCHAR(255),
  `其他版本` VARCHAR(255),
  `功率单元类型` VARCHAR(255),
  `订货号` VARCHAR(255),
  `SN码` VARCHAR(255),
  `电机类型` VARCHAR(255),
  `电机数据1` VARCHAR(255),
  `电机数据2` VARCHAR(255),
  `电机数据3` VARCHAR(255),
  `备注` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- inverterparameter: fixed-parameter snapshot, 27 values
CREATE TABLE IF NOT EXISTS `inverterparameter` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `c4` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255),
  `c14` VARCHAR(255),
  `c15` VARCHAR(255),
  `c16` VARCHAR(255),
  `c17` VARCHAR(255),
  `c18` VARCHAR(255),
  `c19` VARCHAR(255),
  `c20` VARCHAR(255),
  `c21` VARCHAR(255),
  `c22` VARCHAR(255),
  `c23` VARCHAR(255),
  `c24` VARCHAR(255),
  `c25` VARCHAR(255),
  `c26` VARCHAR(255),
  `c27` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- datarecord: daily KPI records (written elsewhere); read by position up to 61
CREATE TABLE IF NOT EXISTS `datarecord` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `时间` VARCHAR(255),
  `c4` TEXT,
  `c5` TEXT,
  `c6` TEXT,
  `c7` TEXT,
  `c8` TEXT,
  `c9` TEXT,
  `c10` TEXT,
  `c11` TEXT,
  `c12` TEXT,
  `c13` TEXT,
  `c14` TEXT,
  `c15` TEXT,
  `c16` TEXT,
  `c17` TEXT,
  `c18` TEXT,
  `c19` TEXT,
  `c20` TEXT,
  `c21` TEXT,
  `c22` TEXT,
  `c23` TEXT,
  `c24` TEXT,
  `c25` TEXT,
  `c26` TEXT,
  `c27` TEXT,
  `c28` TEXT,
  `c29` TEXT,
  `c30` TEXT,
  `c31` TEXT,
  `c32` TEXT,
  `c33` TEXT,
  `c34` TEXT,
  `c35` TEXT,
  `c36` TEXT,
  `c37` TEXT,
  `c38` TEXT,
  `c39` TEXT,
  `c40` TEXT,
  `c41` TEXT,
  `c42` TEXT,
  `c43` TEXT,
  `c44` TEXT,
  `c45` TEXT,
  `c46` TEXT,
  `c47` TEXT,
  `c48` TEXT,
  `c49` TEXT,
  `c50` TEXT,
  `c51` TEXT,
  `c52` TEXT,
  `c53` TEXT,
  `c54` TEXT,
  `c55` TEXT,
  `c56` TEXT,
  `c57` TEXT,
  `c58` TEXT,
  `c59` TEXT,
  `c60` TEXT,
  `c61` TEXT
) DEFAULT CHARSET=utf8mb4;

-- parametersetting: remote parameter read/write requests (USS)
CREATE TABLE IF NOT EXISTS `parametersetting` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `c1` VARCHAR(255),
  `c2` VARCHAR(255),
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `参数号` VARCHAR(255),
  `索引` VARCHAR(255),
  `参数值` VARCHAR(255),
  `读取` VARCHAR(255),
  `写入` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- userdataconfig: user-defined parameter configuration
CREATE TABLE IF NOT EXISTS `userdataconfig` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `设备名称` VARCHAR(255),
  `变频器名称` VARCHAR(255),
  `c3` VARCHAR(255),
  `c4` VARCHAR(255),
  `cu` VARCHAR(255),
  `inverterno` VARCHAR(255),
  `parameter` VARCHAR(255),
  `parameterindex` VARCHAR(255),
  `datatype` VARCHAR(255),
  `c10` VARCHAR(255),
  `bit` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- licensekey: licence key
CREATE TABLE IF NOT EXISTS `licensekey` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `licensekey` TEXT,
  `isvalidate` VARCHAR(255),
  `lifedays` VARCHAR(255),
  `CUnumber` VARCHAR(255),
  `licensetype` VARCHAR(255),
  `keytype` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- licensekeyculifeday: CU operating days at licence start
CREATE TABLE IF NOT EXISTS `licensekeyculifeday` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `name` VARCHAR(255),
  `cudays` VARCHAR(255),
  `day` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- trylicense: trial state
CREATE TABLE IF NOT EXISTS `trylicense` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `status` VARCHAR(255),
  `days` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- protocoloptions: forwarding options: row 1 HTTP, row 2 MQTT
CREATE TABLE IF NOT EXISTS `protocoloptions` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `protocol` VARCHAR(255),
  `isactive` VARCHAR(255),
  `cycle` VARCHAR(255),
  `parameter1` VARCHAR(255),
  `parameter2` VARCHAR(255),
  `parameter3` VARCHAR(255),
  `parameter4` VARCHAR(255),
  `parameter5` VARCHAR(255),
  `parameter6` VARCHAR(255),
  `parameter7` VARCHAR(255),
  `parameter8` VARCHAR(255),
  `parameter9` VARCHAR(255),
  `parameter10` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- protocolpost: forwarded variables
CREATE TABLE IF NOT EXISTS `protocolpost` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `recordname` VARCHAR(255),
  `recordname_en` VARCHAR(255),
  `variablename` VARCHAR(255),
  `devicetype` VARCHAR(255),
  `isactive` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- Ohisulotion: JSON import
CREATE TABLE IF NOT EXISTS `Ohisulotion` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `IndicatorName` VARCHAR(255),
  `IndicatorNumber` VARCHAR(255),
  `IndicatorResult` TEXT,
  `Solution` TEXT
) DEFAULT CHARSET=utf8mb4;

-- faultsolution: JSON import
CREATE TABLE IF NOT EXISTS `faultsolution` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `FaultCode` VARCHAR(255),
  `FaultDescription` TEXT,
  `FaultReason` TEXT,
  `FaultSolution` TEXT,
  `AnswerLink` TEXT,
  `SparePartAdvice` TEXT
) DEFAULT CHARSET=utf8mb4;

-- usermanagement: JSON import
CREATE TABLE IF NOT EXISTS `usermanagement` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `username` VARCHAR(255),
  `password` VARCHAR(255),
  `userrights` VARCHAR(255),
  `realname` VARCHAR(255),
  `phone` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- constant: JSON import
CREATE TABLE IF NOT EXISTS `constant` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `constanname` VARCHAR(255),
  `value` TEXT
) DEFAULT CHARSET=utf8mb4;

-- lowrealdataparameters: IXVIVAN collector: low-rate parameters
CREATE TABLE IF NOT EXISTS `lowrealdataparameters` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `parameter` VARCHAR(255),
  `datatype` VARCHAR(255),
  `parameterindex` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- hightrealdataparameters: IXVIVAN collector: high-rate parameters
CREATE TABLE IF NOT EXISTS `hightrealdataparameters` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `parameter` VARCHAR(255),
  `datatype` VARCHAR(255),
  `parameterindex` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- lowrealdata: IXVIVAN collector: base of lowrealdata yyyy_MM, 13 values
CREATE TABLE IF NOT EXISTS `lowrealdata` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c4` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;

-- hightrealdata: IXVIVAN collector: base of hightrealdata yyyy_MM, 13 values
CREATE TABLE IF NOT EXISTS `hightrealdata` (
  `id` INT AUTO_INCREMENT PRIMARY KEY,
  `变频器名称` VARCHAR(255),
  `日期` VARCHAR(255),
  `时间` VARCHAR(255),
  `c4` VARCHAR(255),
  `c5` VARCHAR(255),
  `c6` VARCHAR(255),
  `c7` VARCHAR(255),
  `c8` VARCHAR(255),
  `c9` VARCHAR(255),
  `c10` VARCHAR(255),
  `c11` VARCHAR(255),
  `c12` VARCHAR(255),
  `c13` VARCHAR(255)
) DEFAULT CHARSET=utf8mb4;
