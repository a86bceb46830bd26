-- The local database of Infinite OCR, with the tables and columns that Form1 uses.
CREATE DATABASE IF NOT EXISTS infinite;
USE infinite;

CREATE TABLE IF NOT EXISTS tbl_alarm_list (
  id INT AUTO_INCREMENT PRIMARY KEY,
  alarm_code VARCHAR(255) NOT NULL,
  alarm_string VARCHAR(255) NOT NULL,
  alarm_code_to_queue VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_alarm_list_ref (
  alarm_string VARCHAR(255) NOT NULL,
  alarm_code_to_queue VARCHAR(50) NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_capturing_library (
  captured_string VARCHAR(255) NOT NULL,
  link_to_alarm_id INT NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_alarm (
  alarm_code VARCHAR(255) NOT NULL,
  alarm VARCHAR(255) NOT NULL,
  file VARCHAR(255) NOT NULL,
  data TEXT NOT NULL,
  date DATE NOT NULL,
  time TIME NOT NULL
);

CREATE TABLE IF NOT EXISTS tbl_enhancer_recipe (
  id INT AUTO_INCREMENT PRIMARY KEY,
  min INT NOT NULL,
  max INT NOT NULL,
  tried TINYINT NOT NULL DEFAULT 0
);
