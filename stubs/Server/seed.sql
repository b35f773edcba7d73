-- Schema and small seed of the marking server's database (stand-in): the tables and columns the clients use; instance 1001, exam 24001, subjects 001/002.
CREATE USER IF NOT EXISTS 'cm'@'127.0.0.1' IDENTIFIED BY 'cm';
GRANT ALL ON *.* TO 'cm'@'127.0.0.1';

CREATE DATABASE IF NOT EXISTS db_master CHARACTER SET utf8mb4;
CREATE TABLE db_master.t_yhxxb (SLID varchar(20), YHZH varchar(50) PRIMARY KEY, XM varchar(50), YHMM varchar(64), ZZDM varchar(20) DEFAULT '');
CREATE TABLE db_master.t_dtkxxb (EWM varchar(200) PRIMARY KEY, DTKID varchar(50), DTKZS int, DTKYS int, KHWS int, DTKSBFS int,
  DTKXX longtext, XZBZ varchar(10), KGTWZXX text, ZGTWZXX text, GJZWZXX text);
-- one answer sheet (QR code DTK-24001-002): DTKXX = objective | subjective | key area | mark count, its pages in the store under dtk/DTK001/
INSERT INTO db_master.t_dtkxxb VALUES ('DTK-24001-002', 'DTK001', 1, 2, 4, 4,
  '0;ABCD;2;1;0.121;0.2566|0;ABCD;2;1;0.121;0.2794|0;ABCD;2;1;0.121;0.3022|0;ABCD;2;1;0.121;0.3250|0;ABCD;2;1;0.121;0.3478\n简答题;10;1,0.0806,0.4,0.9194,0.6|作文;40;2,0.0806,0.06,0.9194,0.9\n1;0.55,0.09,0.92,0.2|4,2|\n2',
  '0', '', '', '');
INSERT INTO db_master.t_yhxxb VALUES ('1001', 'scan01', '扫描员一', '123456', ''), ('1001', 'py01', '阅卷教师一', '123456', '101');

CREATE DATABASE IF NOT EXISTS db_1001 CHARACTER SET utf8mb4;
USE db_1001;
CREATE TABLE td_ksdm (KSDM varchar(20) PRIMARY KEY, KSMC varchar(100), KSKM varchar(200));
CREATE TABLE t_zzjgb (ZZDM varchar(20) PRIMARY KEY, ZZMC varchar(100));
CREATE TABLE t_xkb (KSID varchar(30), KMDM varchar(10), PRIMARY KEY (KSID, KMDM));
CREATE TABLE t_24001_kskm (KMDM varchar(10) PRIMARY KEY, KMMC varchar(50), TXDZ varchar(200), TXFWQIP varchar(50), TXFWQDK varchar(10),
  DTKGS varchar(10), PYFS varchar(10), ZGTPYFS varchar(10), RWFPFS varchar(10), TXFWQLX varchar(10), OSS_ENDPOINT varchar(200),
  OSS_INNER_ENDPOINT varchar(200), OSS_BUCKET varchar(100), OSS_PRENAME varchar(100), OSS_ACCESSKEY varchar(100), OSS_SECRET varchar(200),
  SMFBL varchar(10), TXSCGS varchar(10), KGTSBFS varchar(10));
CREATE TABLE t_24001_ksxxb (KSH varchar(30) PRIMARY KEY, ZZDM varchar(20), KC varchar(20), KMDM varchar(50), XM varchar(50), ZH varchar(10), BJ varchar(20));
CREATE TABLE t_24001_gsdyxxb (KMDM varchar(10) PRIMARY KEY, TXSL int DEFAULT 2, TXZS int DEFAULT 1, KGTXTWZ text, KGTXX text, DTKEWM varchar(200),
  SJLX varchar(100), GSDY longtext, GSDYYH varchar(50), GSDYSJ datetime, JSQWZ text, YSQFTSX int DEFAULT 0, OMRWZ text);
CREATE TABLE t_24001_zgtxxb (KMDM varchar(10), STBH varchar(10), STMC varchar(100), STMF decimal(6,1), TXQY varchar(200), DFDSL varchar(10),
  DFDMC varchar(200), DFDFS varchar(200), PRIMARY KEY (KMDM, STBH));
CREATE TABLE t_24001_txqyxxb (KMDM varchar(10), QYID int, QYMC varchar(100), QYWZ varchar(200), PRIMARY KEY (KMDM, QYID));
CREATE TABLE t_24001_kgtxxb (KMDM varchar(10), KGTBH varchar(10), BZDA varchar(20), DAWZ varchar(200), XZLX varchar(10), DTTH varchar(10),
  XTTH varchar(10), XZFW varchar(20), MFFS decimal(6,1), BFF decimal(6,1), KFFS varchar(20), PRIMARY KEY (KMDM, KGTBH));

CREATE TABLE t_24001_001_kmcjb (KSID varchar(30), KSH varchar(30) PRIMARY KEY, XM varchar(50), ZZDM varchar(20), KC varchar(20), ZH varchar(10),
  BJ varchar(20), JXB varchar(20), SMZT char(1) DEFAULT '0', BMH varchar(50), SMYH varchar(50), GJZZJBZ char(1) DEFAULT '0', SJZS int DEFAULT 0,
  ZTCJBZ char(1) DEFAULT '0', OMR text, QKBZ char(1) DEFAULT '0', OMRZJBZ char(1) DEFAULT '0', OMRZJR varchar(50), OMRZJSJ datetime,
  OCR varchar(50), OCRKXD varchar(10), OCRZJR varchar(50), OCRZJSJ datetime, OCRCJR varchar(50), OCRCJSJ datetime, OCRCJBZ char(1) DEFAULT '0',
  OCRZJBZ char(1) DEFAULT '0', QKZJR varchar(50), QKZJSJ datetime, KMCJ decimal(6,1) DEFAULT 0, KGTCJ decimal(6,1) DEFAULT 0,
  ZGTCJ decimal(6,1) DEFAULT 0, ZGT_1 decimal(6,1), ZGT_2 decimal(6,1), KGTXX_1 varchar(10), KGTXX_2 varchar(10), KGTXX_3 varchar(10),
  KGTXX_4 varchar(10), KGTXX_5 varchar(10), DZDABZ char(1) DEFAULT '0', SMMAC varchar(50), SJLX varchar(10), QFBZ char(1) DEFAULT '0', KEY (BMH));
CREATE TABLE t_24001_001_smb (BMH varchar(50) PRIMARY KEY, PAGE_1 varchar(255), PAGE_2 varchar(255), PAGE_3 varchar(255), PAGE_4 varchar(255),
  SMYH varchar(50), SBKSH varchar(30), DYBZ char(1) DEFAULT '0', ZZDM varchar(20), SMSJ datetime, SBOMR text, SBBZ char(1) DEFAULT '0',
  SBQK char(1), SBOCR varchar(50), SBOCRKXD varchar(10), SBSJLX varchar(10), CSBZ char(1) DEFAULT '0', SBBZ_H char(1) DEFAULT '0', OMR_H text);
CREATE TABLE t_24001_001_pyrw (RWID varchar(50), STBH varchar(10), KSH varchar(30), BMH varchar(50), PYZT char(1) DEFAULT '0', ZZCJ decimal(6,1),
  PYCS int DEFAULT 1, SFYC char(1) DEFAULT '0', SFZC char(1) DEFAULT '0', PYR_1 varchar(50), PYR_2 varchar(50), PYCJ_1 decimal(6,1),
  PYCJ_2 decimal(6,1), ZCR varchar(50), ZCCJ decimal(6,1), YCCLR varchar(50), PYBZ_1 text, PYBZ_2 text, PYSJ_1 datetime, PYSJ_2 datetime,
  PYDFD_1 text, PYDFD_2 text, PRIMARY KEY (RWID, STBH));
CREATE TABLE t_24001_002_kmcjb LIKE t_24001_001_kmcjb;
CREATE TABLE t_24001_002_smb LIKE t_24001_001_smb;
CREATE TABLE t_24001_002_pyrw LIKE t_24001_001_pyrw;

INSERT INTO td_ksdm VALUES ('24001', '2024年春季期中考试', '001,002');
INSERT INTO t_24001_kskm (KMDM, KMMC, TXDZ, TXFWQIP, TXFWQDK, DTKGS, PYFS, ZGTPYFS, RWFPFS, TXFWQLX, SMFBL, TXSCGS, KGTSBFS) VALUES
  ('001', '语文', 'http://127.0.0.1:9000/', '127.0.0.1', '9000', '1', '1', '1', '1', '1', '150', '1', '0'),
  ('002', '数学', 'http://127.0.0.1:9000/', '127.0.0.1', '9000', '1', '1', '1', '1', '1', '150', '1', '0');
INSERT INTO t_24001_ksxxb VALUES ('2400101', '101', '01', '001,002', '张三', '01', '1'), ('2400102', '101', '01', '001,002', '李四', '02', '1'),
  ('2400103', '101', '01', '001,002', '王五', '03', '2'), ('2400104', '101', '02', '001,002', '赵六', '01', '2'),
  ('2400105', '101', '02', '001,002', '孙七', '02', '2');
INSERT INTO t_24001_001_kmcjb (KSID, KSH, XM, ZZDM, KC, ZH, BJ, JXB) SELECT KSH, KSH, XM, ZZDM, KC, ZH, BJ, BJ FROM t_24001_ksxxb;
INSERT INTO t_24001_002_kmcjb (KSID, KSH, XM, ZZDM, KC, ZH, BJ, JXB) SELECT KSH, KSH, XM, ZZDM, KC, ZH, BJ, BJ FROM t_24001_ksxxb;
INSERT INTO t_zzjgb VALUES ('101', '第一中学'), ('102', '第二中学');
INSERT INTO t_xkb VALUES ('2400105', '002');
INSERT INTO t_24001_gsdyxxb (KMDM, TXSL, TXZS, DTKEWM) VALUES ('001', 2, 1, NULL), ('002', 2, 1, 'DTK-24001-002');
