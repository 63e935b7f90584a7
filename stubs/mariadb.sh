#!/usr/bin/env bash
# Installs and starts MariaDB, creates the database and user of App.config and loads
# the shop's stand-in tables (stubs/woocommerce.sql) and the program's views.
set -e
cd "$(dirname "$0")/.."
command -v mariadbd >/dev/null || command -v mysqld >/dev/null ||
  { apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq mariadb-server >/dev/null; }
mariadb -e 'select 1' >/dev/null 2>&1 || service mariadb start >/dev/null
mariadb -e "create database if not exists woocommerce;
  create or replace user 'interface'@'localhost' identified by 'interface';
  grant all on woocommerce.* to 'interface'@'localhost';"
mariadb woocommerce < stubs/woocommerce.sql
mariadb woocommerce < src/C__Interface_Actualiza_Estatus/Vistas.sql
