#!/usr/bin/env bash
# Runs the built program as the scheduler does, against the MariaDB of stubs/:
# each case with its own copy of the program and its config, and its own rows.
set -u
cd "$(dirname "$0")/.."
bash stubs/mariadb.sh || exit 1
tmp=$(mktemp -d); trap 'rm -rf "$tmp"' EXIT
dotnet build src/C__Interface_Actualiza_Estatus -o "$tmp/bin" -nologo -v q >"$tmp/build.txt" || { cat "$tmp/build.txt"; exit 1; }
passed=0; failed=0

# siembra id:estatus:dias:stock[:tipo] ...  (dias desde la última modificación)
siembra() {
  local sql="delete from wp_wc_product_meta_lookup; delete from wp_posts;" id st d q t
  for f in "$@"; do
    IFS=: read -r id st d q t <<<"$f"
    sql+="insert into wp_posts values ($id, '$st', utc_timestamp() - interval $d day, '${t:-product}');
      insert into wp_wc_product_meta_lookup values ($id, 'A-$id', $q, 'instock');"
  done
  mariadb woocommerce -e "$sql"
}

# corre caso clave=valor ...  (los valores cambian la copia del config del caso)
corre() {
  dir="$tmp/$1"; shift
  cp -r "$tmp/bin" "$dir"
  for kv in "$@"; do
    sed -i "s|key=\"${kv%%=*}\" value=\"[^\"]*\"|key=\"${kv%%=*}\" value=\"${kv#*=}\"|" "$dir/Interface_Actualiza_Estatus.dll.config"
  done
  (cd "$dir" && ./Interface_Actualiza_Estatus) >"$dir/salida.txt" 2>&1
  log="$dir/log/log_ActualizaEstatus_$(date +%Y_%-m_%-d).txt"
}

revisa() { # nombre esperado actual
  if [ "$2" == "$3" ]; then passed=$((passed + 1)); else failed=$((failed + 1)); echo "FAIL $1: expected [$2], got [$3]"; fi
}
estatus() { mariadb -N woocommerce -e "select group_concat(post_status order by ID) from wp_posts"; }

siembra 1:draft:90:5 2:publish:90:0 3:publish:2:0 4:publish:90:8 5:publish:90:null 6:publish:90:0:page
corre todos
revisa "todos: estatus" "publish,draft,publish,publish,draft,publish" "$(estatus)"
revisa "todos: log" "5 registo(s) consultados|3 registo(s) actualizados" \
  "$(grep -o '[0-9]* registo(s) [a-z]*' "$log" | paste -sd '|')"

siembra 1:draft:90:5 2:publish:90:0 3:draft:90:5
corre lista "Lista='A-1','A-2'"
revisa "lista: estatus" "publish,draft,draft" "$(estatus)"

siembra 1:draft:90:5
corre contrasenia ContraseniaM=mala
revisa "contrasenia: estatus" "draft" "$(estatus)"
revisa "contrasenia: log" "1" "$(grep -c "Error .*Access denied" "$log")"

echo "$passed passed, $failed failed"
[ "$failed" -eq 0 ]
